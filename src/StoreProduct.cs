/*
 * Holds the id and key string constants for the ball and pitch catalogue, plus a Unity UI
 * component that shows one catalogue product in the store and lets the player get it through a
 * store purchase or for in-game coins. ProductItem needs its Purchaser set before SetProduct is
 * called for a product that can be bought, because SetProduct asks the Purchaser for the store
 * price. Ownership is read from three product lists in GM.instance.Settings, and an owned product,
 * or a pack whose items are all owned, shows no buttons. Purchase outcomes arrive as Purchaser
 * events, and the _initiatedPurchase flag decides whether a success shows a message or only
 * refreshes the row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Purchasing;
using SmartLocalization;

/// <summary>
/// Ids are what ProductService lookups, pack contents and the Settings ownership checks compare
/// against, using ordinal, case-sensitive matching. Keys are passed alongside the ids into each
/// ProductDefinition.
/// </summary>
public class ProductGlobals
{
	public class Balls
	{
		public class Ids
		{
            public static string B360 = "balls-360";
			public static string Africa = "balls-africa";
			public static string Comet = "balls-comet";
			public static string Fever = "balls-fever";
			public static string Labyrinth = "balls-labyrinth";
			public static string Modern = "balls-modern";
			public static string Oasis = "balls-oasis";
			public static string Polka = "balls-polka";
			public static string Rossoneri = "balls-rossoneri";
			public static string Sea = "balls-sea";
			public static string Steel = "balls-steel";
			public static string TeamPlay = "balls-teamplay";
			public static string TeamSpirit = "balls-teamspirit";
			public static string Unity = "balls-unity";
			public static string Waltz = "balls-waltz";
			public static string Island = "balls-island";
			public static string Spiner = "balls-spiner";
			public static string Beachball = "balls-beach";
			public static string Basketball = "balls-basketball";
			public static string Queball = "balls-queball";
			public static string Softball = "balls-softball";
			public static string Tennisball = "balls-tennisball";
		}

		public class Keys
		{
			public static string B360 = "360";
			public static string Africa = "Africa";
			public static string Comet = "Comet";
			public static string Fever = "Fever";
			public static string Labyrinth = "Labyrinth";
			public static string Modern = "Modern";
			public static string Oasis = "Oasis";
			public static string Polka = "Polka";
			public static string Rossoneri = "Rossoneri";
			public static string Sea = "Sea";
			public static string Steel = "Steel";
			public static string TeamPlay = "TeamPlay";
			public static string TeamSpirit = "TeamSpirit";
			public static string Unity = "Unity";
			public static string Waltz = "Waltz";
			public static string Island = "Island";
			public static string Spiner = "Spiner";
			public static string Beachball = "BeachBall";
			public static string Basketball = "Basketball";
			public static string Queball = "Queball";
			public static string Softball = "Softball";
			public static string Tennisball = "TennisBall";
		}

		/// <summary>
		/// Pack ids use the singular "ball-" prefix while single balls use "balls-", so the two
		/// groups cannot collide.
		/// </summary>
		public class PackIds
		{
			public static string Pack1 = "ball-pack1";
			public static string Pack2 = "ball-pack2";
			public static string Pack3 = "ball-pack3";
			public static string Pack4 = "ball-pack4";
			public static string Pack5 = "ball-pack5";
		}

		public class PackKeys
		{
			public static string Pack1 = "BallPack1";
			public static string Pack2 = "BallPack2";
			public static string Pack3 = "BallPack3";
			public static string Pack4 = "BallPack4";
			public static string Pack5 = "BallPack5";
		}
	}

	public class Pitches
	{
		public class Ids
		{
			public static string Pitch1 = "pitch-1";
			public static string Pitch2 = "pitch-2";
			public static string Pitch3 = "pitch-3";
			public static string Pitch4 = "pitch-4";

			public static string Pitch5 = "pitch-5";
			public static string Pitch6 = "pitch-6";
			public static string Pitch7 = "pitch-7";
			public static string WornOut = "pitch-wornOut";
			public static string Across1 = "across-1";
			public static string Across2 = "across-2";
			public static string Across3 = "across-3";
			public static string Across4 = "across-4";

			public static string Parallel1 = "parallel-1";
			public static string Parallel2 = "parallel-2";
			public static string Parallel3 = "parallel-3";
			public static string Parallel4 = "parallel-4";

			public static string Sand = "pitch-sand";
			public static string Asphalt = "pitch-asphalt";
			public static string Chalk = "pitch-chalk";
			public static string Futsal = "pitch-futsal";
		}

		public class Keys
		{
			public static string Pitch1 = "Pitch1";
			public static string Pitch2 = "Pitch2";
			public static string Pitch3 = "Pitch3";
			public static string Pitch4 = "Pitch4";

			public static string Pitch5 = "Pitch5";
			public static string Pitch6 = "Pitch6";
			public static string Pitch7 = "Pitch7";
			public static string WornOut = "WornOut";
			public static string Across1 = "Across1";
			public static string Across2 = "Across2";
			public static string Across3 = "Across3";
			public static string Across4 = "Across4";

			public static string Parallel1 = "Parallel1";
			public static string Parallel2 = "Parallel2";
			public static string Parallel3 = "Parallel3";
			public static string Parallel4 = "Parallel4";

			public static string Sand = "Sand";
			public static string Asphalt = "Asphalt";
			public static string Chalk = "Chalk";
			public static string Futsal = "Futsal";
		}

		public class PackIds
		{
			public static string Pack1 = "pitch-pack1";
			public static string Pack2 = "pitch-pack2";
			public static string Pack3 = "pitch-pack3";
			public static string Pack4 = "pitch-pack4";
			public static string Pack5 = "pitch-pack5";
		}
		public class PackKeys
		{
			public static string Pack1 = "PitchPack1";
			public static string Pack2 = "PitchPack2";
			public static string Pack3 = "PitchPack3";
			public static string Pack4 = "PitchPack4";
			public static string Pack5 = "PitchPack5";
		}
	}
}

/// <summary>
/// Each instance tracks one product and one Purchaser. The public Text, Image and GameObject fields
/// are used without null checks, so they must be assigned before SetProduct runs.
/// </summary>
public class ProductItem : MonoBehaviour
{
	/// <summary>
	/// Set by Buy, and cleared by every PurchaseFailed or PurchaseSuccess event, whatever product
	/// the event names.
	/// </summary>
	private bool _initiatedPurchase;
	public Text Title;
	public Image Preview;
	public Text BuyButtonText;
	public Text CoinsButtonText;
	public GameObject BuyButton;
	public GameObject CoinsButton;

	private ProductDefinition _product;

	private Purchaser _purchaser;
	/// <summary>
	/// Only the first assignment takes effect, so the success and failure handlers are attached
	/// once per item and later assignments, including null, are ignored. The first value must be
	/// non-null, since subscribing to events on null throws.
	/// </summary>
	public Purchaser Purchaser
	{
		get
		{
			return _purchaser;
		}
		set
		{
			if (_purchaser != null)
			{
				return;
			}

			_purchaser = value;
			_purchaser.PurchaseSuccess += _purchaser_PurchaseSuccess;
			_purchaser.PurchaseFailed += _purchaser_PurchaseFailed;
		}
	}

	/// <summary>
	/// Does not check the product id, so any failed purchase clears this item's pending flag.
	/// </summary>
	private void _purchaser_PurchaseFailed(object sender, PurchaserEventArgs e)
	{
		_initiatedPurchase = false;
	}

	/// <summary>
	/// Every product's successes reach this handler, so only a matching id acts. If this item's Buy
	/// started the purchase, the row refreshes and announces success; otherwise the row only
	/// refreshes.
	/// </summary>
	private void _purchaser_PurchaseSuccess(object sender, PurchaserEventArgs e)
	{
		if (e.Id == _product.Id)
		{
			if (_initiatedPurchase)
			{
				NotifySuccess();
			}
			else
			{
				SetProduct(_product);
			}
		}

		_initiatedPurchase = false;
	}

	void Start()
	{
		
	}

	//Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Rebuilds the whole row on each call: both buttons are shown first and then hidden case by
	/// case. Calling it again after ownership changes is how the row updates.
	/// </summary>
	public void SetProduct(ProductDefinition product)
	{
		_product = product;

		BuyButton.SetActive(true);
		CoinsButton.SetActive(true);
		Title.text = _product.GetText();
		
		// The store button stays visible only when the product can be bought and the Purchaser
		// returns a product for its id; a null result hides it.
		if(!product.CanBeBought)
		{
			BuyButton.SetActive(false);
		}
		else
		{
			var item = Purchaser.GetProduct(product.Id);

			if (item != null)
			{
				this.BuyButtonText.text = item.metadata.localizedPriceString;
				this.BuyButton.SetActive(true);
			}
			else
			{
				this.BuyButton.SetActive(false);
			}
		}

		// Ownership overrides the checks above: if the product's own id is in any of the three
		// lists, both buttons are hidden, including a store button just shown.
		if (GM.instance.Settings.UnlockedProducts.Contains(product.Id) ||
		    GM.instance.Settings.PurchasedProducts.Contains(product.Id) ||
		    GM.instance.Settings.CloudUnlockedProducts.Contains(product.Id))
		{
			this.BuyButton.SetActive(false);
			this.CoinsButton.SetActive(false);
		}
		else if (product.AssociatedProducts != null 
			&& product.AssociatedProducts.Count > 0)
		{
			// A pack counts as owned when every item in it is owned, even if the pack itself was
			// never bought.
			var unlocked = product.AssociatedProducts.All(p => GM.instance.Settings.UnlockedProducts.Contains(p) ||
			                                                   GM.instance.Settings.PurchasedProducts.Contains(p) ||
			                                                   GM.instance.Settings.CloudUnlockedProducts.Contains(p));

			if (unlocked)
			{
				this.BuyButton.SetActive(false);
				this.CoinsButton.SetActive(false);
			}
			else
			{
				// The coin price text is written only for rows that are not owned; owned rows keep
				// their old text, but the button is hidden.
				CoinsButtonText.text = product.Price.ToString();
			}
		}
		else
		{
			CoinsButtonText.text = product.Price.ToString();
		}

		// Any other category leaves Preview unchanged, so a reused row would keep the previous
		// product's image.
		switch (product.Category)
		{
			case ProductCategory.Ball:
			case ProductCategory.BallPack:
				var ball = new BallOption { TextureKey = product.TextureKey };
				var ballPreview = Resources.Load<Sprite>(ball.PreviewImagePath);
				Preview.overrideSprite = ballPreview;
				break;

			case ProductCategory.Pitch:
			case ProductCategory.PitchPack:
				// Resources.Load returns null when no sprite is at the path, and a null
				// overrideSprite lets the Image fall back to its own sprite. A TextureKey of
				// "Sand" loads Pitches/StorePreviews/Sand.
				var imageLocation = string.Format("Pitches/StorePreviews/{0}", product.TextureKey);
				var pitchPreview = Resources.Load<Sprite>(imageLocation);
				Preview.overrideSprite = pitchPreview;
				break;
		}
	}

	/// <summary>
	/// The flag is set before the request so that the success handler treats the resulting event as
	/// this item's own purchase, even if that event arrives during the call.
	/// </summary>
	public void Buy()
	{
		_initiatedPurchase = true;
		Purchaser.BuyProductID(_product.Id);
	}

	/// <summary>
	/// The check is strictly greater-than, so a balance equal to the price is enough: with 7000
	/// coins, a 7000-coin pack leaves 0. On a shortfall only a message is queued, and nothing is
	/// deducted or saved.
	/// </summary>
	public void Coins()
	{
		if (_product.Price > GM.instance.Settings.Coins)
		{
			var notEnoughtCoinsText = string.Format(LanguageManager.Instance.GetTextValue("Store.NotEnoughCoinsPattern"), _product.Price, _product.GetText());
			var message = new Message {Icon = "NotEnoughCoins", Text = notEnoughtCoinsText};
			GM.instance.Messages.Enqueue(message);
			return;
		}

		// Coins are deducted before the unlocks are saved. The pack's own id is saved, then each
		// item id, so each item also counts as owned and its own row hides its buttons.
		GM.instance.Settings.Coins -= _product.Price;
        GM.instance.Settings.SaveUnlockedProduct(_product.Id);

        if (_product.AssociatedProducts != null 
			&& _product.AssociatedProducts.Count > 0)
		{
			foreach(var product in _product.AssociatedProducts)
			{
				GM.instance.Settings.SaveUnlockedProduct(product);
			}
		}

		NotifySuccess();
	}

	/// <summary>
	/// Refreshing the row hides the buttons now that the product is owned. The success text is the
	/// localized pattern filled in with the product's display text.
	/// </summary>
	private void NotifySuccess()
	{
		SetProduct(_product);
		var message = new Message { Icon = "Success", Text = string.Format(LanguageManager.Instance.GetTextValue("Store.SuccessfullyBought"), _product.GetText()) };
		GM.instance.Messages.Enqueue(message);

		SetProduct(_product);
	}
}
