/*
 * Holds one ball choice; setting its texture key also derives both resource paths, so key
 * "Classic" gives "Balls/Previews/Classic" and "Balls/Textures/Classic".
 */
using System;
using UnityEngine;

[Serializable]
public class BallOption : OptionBase
{
	private string _textureKey;

	public override string TextureKey
	{
		get
		{
			return this._textureKey;
		}
		set
		{
			this._textureKey = value;
			this.PreviewImagePath = string.Format("Balls/Previews/{0}", this._textureKey);
			this.TexturePath = string.Format("Balls/Textures/{0}", this._textureKey);
		}
	}
}
