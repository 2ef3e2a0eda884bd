/*
 * Plays a splash sequence while the Menu scene loads in the background: the panel fades in, then
 * the logo grows and fades in, then the logo and the panel fade out and the loaded scene is let
 * through. Each stage is an iTween value tween whose onupdate threshold or oncomplete method name
 * starts the next stage. Bool flags make each threshold trigger fire once.
 */
using UnityEngine;
using UnityEngine.UI;


public class LogoScript : MonoBehaviour {
	
	public Image PanelBackground;
	public Image Logo;
	
	/// <summary>
	/// onupdate runs every frame once past the threshold, so these flags keep each follow-up tween
	/// from starting repeatedly.
	/// </summary>
	private bool animateLogoStarted = false;
	private bool animatebackgroundStarted = false;
	
	private AsyncOperation scene;
	
	// Use this for initialization
	void Start () {
		
		scene = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ("Menu");
		// Holds the loaded scene back until GoToMenu releases it after the fade-out.
		scene.allowSceneActivation = false;
		
		// Both images start fully transparent and the logo at half scale, matching the tweens'
		// from values.
		PanelBackground.color = new Color (PanelBackground.color.r, PanelBackground.color.g, PanelBackground.color.b, 0);
		Logo.color = new Color (Logo.color.r, Logo.color.g, Logo.color.b, 0);
		Logo.rectTransform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 2.0, "onupdate", (System.Action<object>)(val => {
			// The logo starts once the background alpha passes 0.7, overlapping the two fades.
			if( (float)val > 0.7f && !animateLogoStarted ){
				animateLogoStarted = true;
				AnimateLogo();
			}
			PanelBackground.color = new Color (PanelBackground.color.r, PanelBackground.color.g, PanelBackground.color.b, (float)val);
		}) ) );
		
	}
	
	private void AnimateLogo(){
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.5f, "to", 1.0f, "time", 5.0, "onupdate", (System.Action<object>)(val => {
			Logo.transform.localScale = new Vector3((float)val, (float)val, (float)val);
		}),
		               "oncomplete", "HideLogo" ) );
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 2.0, "onupdate", (System.Action<object>)(val => {
			Logo.color = new Color (Logo.color.r, Logo.color.g, Logo.color.b, (float)val);
		}),
		               "oncomplete", "HideLogo" ) );
	}
	
	private void HideLogo(){
		
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 2.0, "onupdate", (System.Action<object>)(val => {
			if( (float)val < 0.2f && !animatebackgroundStarted ){
				animatebackgroundStarted = true;
				HideBackground();
			}
			Logo.color = new Color (Logo.color.r, Logo.color.g, Logo.color.b, (float)val);
		}),
		    "oncomplete", "DestroyLogo" ) );
	}
	
	private void DestroyLogo(){
		// Runs after the logo's alpha reaches 0.
		Logo.gameObject.SetActive(false);
	}
	
	private void HideBackground(){
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 1.0, "onupdate", (System.Action<object>)(val => {
			PanelBackground.color = new Color (PanelBackground.color.r, PanelBackground.color.g, PanelBackground.color.b, (float)val);
		}),
		               "oncomplete", "GoToMenu" ) );
	}
	
	private void GoToMenu(){
		scene.allowSceneActivation = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
