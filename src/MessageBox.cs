/*
 * Shows queued messages one at a time in a fading box, reading GM.instance.Messages unless a
 * subclass overrides Messages and IconRoot. Update waits until EnableMessageBox is called, then
 * dequeues a message whenever none is shown, fills in its text and icon and fades them in; the
 * background fades and scales in only on a first display. DismissMessage is accepted only after
 * the fade-in completes. It either fades the content out so Update can show the next message, or
 * at the end of the queue fades the whole box out and deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class MessageBox : MonoBehaviour
{
    public Text Text;
    public Text DismissText;
    public Image Icon;
    public GameObject Container;

    public double AnimationDuration = 5;

    bool _messageBoxEnabled = false;
    /// <summary>
    /// While true, Update dequeues nothing; it is cleared only at the end of a dismiss fade.
    /// </summary>
    bool _messageShown = false;
    /// <summary>
    /// Set when a fade-in completes and cleared at the start of a dismiss, so a second tap during
    /// the fade-out does nothing.
    /// </summary>
    bool _messageDismissable = false;

    protected virtual string IconRoot
    {
        get
        {
            return "MessageIcons";
        }
    }

    void Start()
    {
        // Everything starts fully transparent; a background alpha of 0 is what later marks a first
        // display.
        Container.GetComponent<Image>().color = new Color(1,1,1,0);
        Icon.color = new Color(1,1,1,0);
        Text.color = new Color(1,1,1,0);
        DismissText.color = new Color(1,1,1,0);
        Container.SetActive(false);
    }

    public void EnableMessageBox()
    {
        _messageBoxEnabled = true;
    }

    public virtual Queue<Message> Messages()
    {
        return GM.instance.Messages;
    }

    void Update()
    {
        if(!_messageBoxEnabled)
            return;

        if(Messages() == null || Messages().Count == 0)
            return;

        if(_messageShown)
			return;

        var message = Messages().Dequeue();
        // The button reads Next while more messages wait and Dismiss for the last, judged at the
        // moment of dequeuing.
        var more = Messages().Count > 0;
        var buttonMessageKey = more ? "Messages.Next" : "Messages.Dismiss";
		var langMan = LanguageManager.Instance;
		DismissText.text = langMan.GetTextValue(buttonMessageKey);
		Text.text = message.Text;
		// Icons load from Resources under IconRoot; with the default root and an icon name X the
		// path is MessageIcons/X.
		Icon.overrideSprite = Resources.Load<Sprite>(string.Format("{0}/{1}", IconRoot, message.Icon));

		Container.SetActive(true);
		_messageShown = true;

        // Between queued messages the background stays opaque and only the content fades; after
        // the final dismiss it returns to alpha 0, so the next message animates in fully again.
        if(Container.GetComponent<Image>().color.a == 0) // first time displaying
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", AnimationDuration, "onupdate", new Action<object>(val => {
                Container.GetComponent<Image>().color = new Color(1, 1, 1, (float) val);
            })));

            // Icon and text shrink from 1.5 to 1 while the background fades in.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1.5f, "to", 1f, "time", AnimationDuration, "onupdate", new Action<object>(val => {
                var scale = (float) val;
                Icon.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
                Text.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
            })));
        }

        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", AnimationDuration, "oncomplete", new Action<object>(obj => {
			_messageDismissable = true;
        }), "onupdate", new Action<object>(val => {
            Icon.color = new Color(1, 1, 1, (float) val);
            Text.color = new Color(1, 1, 1, (float) val);
            DismissText.color = new Color(1, 1, 1, (float) val);
        })));
	}

	public void DismissMessage()
	{
		if(!_messageDismissable)
			return;
		
		_messageDismissable = false;

		// The queue is checked again at dismiss time; if more messages remain, only the content
		// fades out and clearing _messageShown lets Update show the next one.
		if(Messages().Count > 0) {

			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", AnimationDuration, "oncomplete", new Action<object>(obj => {
				_messageShown = false;
			}), "onupdate", new Action<object>(val => {
				Icon.color = new Color(1, 1, 1, (float) val);
				Text.color = new Color(1, 1, 1, (float) val);
				DismissText.color = new Color(1, 1, 1, (float) val);
			})));
		} else {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", AnimationDuration, "oncomplete", new Action<object>(obj => {
				
			}), "onupdate", new Action<object>(val => {
				Icon.color = new Color(1, 1, 1, (float) val);
				Text.color = new Color(1, 1, 1, (float) val);
				DismissText.color = new Color(1, 1, 1, (float) val);
			})));

			// Clearing _messageShown only after the background fade keeps Update from opening a
			// new message while the box is closing.
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", AnimationDuration, "oncomplete", new Action<object>(obj => {
				_messageShown = false;
				Container.SetActive(false);
			}), "onupdate", new Action<object>(val => {
                Container.GetComponent<Image>().color = new Color(1, 1, 1, (float) val);
            })));
			// Icon and text grow back to 1.5, the scale the next first display starts from.
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 1.5f, "time", AnimationDuration, "oncomplete", new Action<object>(obj => {
				
			}), "onupdate", new Action<object>(val => {
				var scale = (float) val;
                Icon.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
                Text.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
            })));
        }
	}
}
