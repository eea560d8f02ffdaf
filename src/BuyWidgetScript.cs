/*
 * Drives a purchase widget with two layouts: a single price button whose cash or gem icon is
 * chosen per call, and a dual layout showing separate cash and gem prices. Each Activate overload
 * first calls Initialize, which hooks the three button click listeners once. It then shows its own
 * layout, hides the other and fills the price labels. Clicks come back through OnButtonClicked,
 * which raises onBuy with the currency flag for the button pressed. The title string is kept in a
 * field and written to both title labels whenever it is set or the widget is activated.
 */
using UnityEngine;

public class BuyWidgetScript : MonoBehaviour
{	
	public UIWidget singleChoiceWidget;
	public UIWidget singleChoiceButton;
	public UILabel singleChoicePriceLabel;
	public UISprite singleChoiceCashIcon;
	public UISprite singleChoiceGemIcon;
	public UILabel singleChoiceTitle;
	/// <summary>
	/// Remembers the currency passed to the single-choice Activate, so a click on the single button
	/// reports that same currency.
	/// </summary>
	private bool premium;
	
	public UIWidget dualChoiceWidget;
	public UIWidget dualChoiceCashButton;
	public UIWidget dualChoiceGemButton;
	public UILabel dualChoiceCashPriceLabel;
	public UILabel dualChoiceGemPriceLabel;
	public UILabel dualChoiceTitle;

	public UIWidget m_SaleInfo;
	public UILabel m_SaleLabel;

	/// <summary>
	/// Guards Initialize so the click handlers are added only once; adding them again would raise
	/// onBuy several times per click.
	/// </summary>
	private bool initialized = false;
	public string title = "loc_buy";
	public string m_FreeLocId = "General/loc_free";

	public delegate void DelegateOnBuy(bool premium);
	public event DelegateOnBuy onBuy;
	
	public void Initialize()
	{
		if(initialized) return;
		initialized = true;

		UIEventListener.Get(singleChoiceButton.gameObject).onClick += OnButtonClicked;
		UIEventListener.Get(dualChoiceCashButton.gameObject).onClick += OnButtonClicked;
		UIEventListener.Get(dualChoiceGemButton.gameObject).onClick += OnButtonClicked;
		SetTitle(title);
	}

	/// <summary>
	/// A price of 0 shows the text localized from m_FreeLocId; any other value, negatives included,
	/// prints as a plain integer, e.g. 250 gives "250".
	/// </summary>
	public string GetPriceString(int price)
	{
		if(price == 0)
		{
			return MonsterUtility.Localize(m_FreeLocId);
		}
		else
		{
			return price.ToString();
		}
	}

	/// <summary>
	/// With a discount of 15 the sale label reads "-15%"; a discount of 0 or less blanks the label,
	/// even when sale is true and the sale info is shown.
	/// </summary>
	public void Activate(int price, bool premium, bool sale = false, int discount = 0)
	{
		Initialize();

		gameObject.SetActive(true);
		// Reapplies the stored title so both title labels match any title set before this call.
		SetTitle(title);
		
		this.premium = premium;
		
		if(dualChoiceWidget != null)
		{
			dualChoiceWidget.gameObject.SetActive(false);
		}
		if(singleChoiceWidget != null)
		{
			singleChoiceWidget.gameObject.SetActive(true);
		}
		
		if(singleChoiceCashIcon != null)
		{
			singleChoiceCashIcon.gameObject.SetActive(!premium);
		}
		
		if(singleChoiceGemIcon != null)
		{
			singleChoiceGemIcon.gameObject.SetActive(premium);
		}
		
		if(singleChoicePriceLabel != null)
		{
			singleChoicePriceLabel.text = GetPriceString(price);
		}

		if(m_SaleInfo != null)
		{
			m_SaleInfo.gameObject.SetActive(sale);
		
			// The sale label is only touched when m_SaleInfo is assigned; otherwise it keeps
			// whatever text it had.
			if(m_SaleLabel != null)
			{
				if(discount > 0)
				{
					m_SaleLabel.text = "-" + discount.ToString() + "%";
				}
				else
				{
					m_SaleLabel.text = string.Empty;
				}
			}
		}

	}
	
	/// <summary>
	/// Leaves the stored premium flag unchanged, because the dual buttons report fixed currencies.
	/// </summary>
	public void Activate(int cashPrice, int gemPrice)
	{
		Initialize();

		gameObject.SetActive(true);
		SetTitle(title);
		
		if(singleChoiceWidget != null)
		{
			singleChoiceWidget.gameObject.SetActive(false);
		}
		if(dualChoiceWidget != null)
		{
			dualChoiceWidget.gameObject.SetActive(true);
		}
		
		if(dualChoiceCashPriceLabel != null)
		{
			dualChoiceCashPriceLabel.text = GetPriceString(cashPrice);
		}
		
		if(dualChoiceGemPriceLabel != null)
		{
			dualChoiceGemPriceLabel.text = GetPriceString(gemPrice);
		}
	}
	
	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	
	/// <summary>
	/// Matches the clicked object against each button: the single button reports the stored flag,
	/// the cash button false and the gem button true. Other objects are ignored, and nothing
	/// happens when onBuy has no subscribers.
	/// </summary>
	void OnButtonClicked(GameObject go)
	{
		if(go == singleChoiceButton.gameObject)
		{
			if(onBuy != null) onBuy(premium);
		} 
		else if(go == dualChoiceCashButton.gameObject)
		{
			if(onBuy != null) onBuy(false);
		} 
		else if(go == dualChoiceGemButton.gameObject)
		{
			if(onBuy != null) onBuy(true);
		}
	}

	/// <summary>
	/// Stores the text as given and writes it to both title labels; later Activate calls reuse it.
	/// </summary>
	public void SetTitle(string loc_text)
	{
		title = loc_text;

		if(singleChoiceTitle != null)
		{
			singleChoiceTitle.text = title;
		}
		if(dualChoiceTitle != null)
		{
			dualChoiceTitle.text = title;
		}
	}
}
