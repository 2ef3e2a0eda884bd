/*
 * A pitch option whose TextureKey setter also derives both resource paths: key "x" gives
 * "Pitches/Previews/x" and "Pitches/Textures/x".
 */
using System;

[Serializable]
public class PitchOption : OptionBase
{
    string _textureKey;

    public override string TextureKey
    {
        get
        {
            return _textureKey;
        }
        set
        {
            _textureKey = value;
            PreviewImagePath = string.Format("Pitches/Previews/{0}", _textureKey);
			TexturePath = string.Format("Pitches/Textures/{0}", _textureKey);

        }
    }
}
