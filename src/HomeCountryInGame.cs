/*
 * Shows the home country's flag on the image of the Flag object. At Start it resolves the country
 * from GM's home id and loads the sprite "Flags/<countryCode>" from Resources.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class HomeCountryInGame : MonoBehaviour {
  public GameObject Flag;

  Image _image;
  Country _country;
  // Use this for initialization
  void Start() {
    _image = Flag.GetComponent<Image>();
    _country = GM.instance.Countries.GetCountryWithId(GM.instance.HomeCountry);
    _image.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
  }

  // Update is called once per frame
  void Update() {
    // Comparing ids each frame means the sprite is reloaded only when GM's home country changes,
    // not on every frame.
    if (_country.id != GM.instance.HomeCountry) {
      _country = GM.instance.Countries.GetCountryWithId(GM.instance.HomeCountry);
      _image.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
    }
  }
}
