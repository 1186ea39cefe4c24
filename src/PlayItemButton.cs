/*
 * Item button for use during play, refreshed every frame. UpdateItem reads the owned count,
 * reloads the icon, and either shows the coin price and plus button (when none are owned) or shows
 * the count. It dims the button and clears isEnable when there are no items or fewer than 4
 * flowers on the board. OnClickPlusButton arms on a press over this button's own plus button and,
 * on release, buys with coins or opens the purchase dialog.
 */
using UnityEngine;
using TMPro;

public class PlayItemButton : MonoBehaviour 
{
	public GameItem.ItemType item_type = GameItem.ItemType.remove_one_flower;
	public bool isEnable = true;
	
	public int item_count = 0;
	public SpriteRenderer backgroundImage;
	public TextMeshPro currentCount;
	
	public GameObject plusButton;
	public GameObject PriceBar;
	public TextMeshPro PriceText;
	
	private bool isClickedItem = false;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateItem();
		
		OnClickPlusButton();
	}
	
	private void UpdateItem()
	{
		// Reads the count again every frame, so purchases made elsewhere show up on the next
		// frame.
		item_count = GameSetting.GetItemCount(item_type);
		
		//---------------------------
		// Set icon
		//---------------------------
		backgroundImage.sprite 
			= Resources.Load("Images/Items/" + item_type.ToString(), typeof(Sprite)) as Sprite;
		
		// Zero or negative counts both count as out of stock.
		if(item_count <= 0)
		{
			plusButton.SetActive(true);
			PriceBar.SetActive(true);
			PriceText.text = GameSetting.GetItemPriceForCoin(item_type).ToString();
			
			currentCount.gameObject.SetActive(false);
			
			Material backMaterial = backgroundImage.GetComponent<Renderer>().material;
			backMaterial.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			backgroundImage.GetComponent<Renderer>().material = backMaterial;
			
			isEnable = false;
		}
		else
		{
			plusButton.SetActive(false);
			PriceBar.SetActive(false);
			currentCount.gameObject.SetActive(true);
			currentCount.text = item_count.ToString();
			Material backMaterial = backgroundImage.GetComponent<Renderer>().material;
			// Even with items owned, fewer than 4 flowers disables the button; for example, 2
			// items and 3 flowers show "2" at half alpha with isEnable false.
			if(GamePlaySetting.gameBoard.GetFlowerCount() < 4)
			{
				backMaterial.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				backgroundImage.GetComponent<Renderer>().material = backMaterial;
				isEnable = false;
			}
			else
			{
				backMaterial.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				backgroundImage.GetComponent<Renderer>().material = backMaterial;
				isEnable = true;
			}
			
		}
	}
	
	void OnClickPlusButton()
	{
		// Press phase: a zero-direction 2D raycast from the main camera through the mouse finds
		// every collider at that point. Only this button's own object tagged "PlusButton" arms it,
		// so the other item buttons ignore the press.
		if(Input.GetMouseButtonDown(0) && !isClickedItem)	
		{
			Ray ray;
			
			Vector3 clickedPos = Input.mousePosition;
			
			ray  = Camera.main.ScreenPointToRay(clickedPos);
			
			RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);
			
			foreach(RaycastHit2D hit in hits)
			{
				if(hit.collider != null && hit.collider.tag == "PlusButton")
				{
					if(plusButton.gameObject == hit.collider.gameObject)
					{
						isClickedItem = true;
						return;
					}
				}
			}
		}
		else if(Input.GetMouseButtonUp(0) && isClickedItem)
		{
			
			if(GameSetting.CanPurchaseItemUsingCoin(item_type))
			{
				Singleton<GameManager>.Instance.PurchasePlayingGameItemUsingCoin(item_type);
				// Refreshes the coin display after the purchase changes the balance.
				FindObjectOfType<GamePlayManager>().UpdateCoinData();
			}
			else
			{
				//-----------------------------------------------
				// show purchase dialog
				//-----------------------------------------------
				PurchaseDialog buyDialog = FindObjectOfType<GamePlayManager>().purchaseCoinDialog;
				
				if(buyDialog != null)
					buyDialog.ShowDialog();
			}
			
			// Disarms after either outcome, so the next purchase needs a new press.
			isClickedItem = false;
		}
	}
}
