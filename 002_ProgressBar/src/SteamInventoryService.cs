/*
 * Mirrors the player's Steam Inventory in a local list and routes asynchronous inventory results
 * back by their result handle. OnEnable registers the callbacks and requests a full fetch. Each
 * request method stores the returned handle in its own field, or in a list for consumes, and
 * OnSteamInventoryResultReady compares the incoming handle against them. A full-fetch result
 * rebuilds the list and tells the active scene's SinglePlayer or NetworkManager to refresh, while
 * drop, promo and test-grant results only start another fetch. A consume result hands the matching
 * game items to the local player and then refetches.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SteamInventoryService : MonoBehaviour
{
	Steamworks.CGameID m_GameID;
	protected Steamworks.Callback<Steamworks.SteamInventoryDefinitionUpdate_t> m_SteamInventoryDefinitionUpdate;
	protected Steamworks.Callback<Steamworks.SteamInventoryFullUpdate_t> m_SteamInventoryFullUpdate;
	protected Steamworks.Callback<Steamworks.SteamInventoryResultReady_t> m_SteamInventoryResultReady;
	
	//InventoryResult results
	protected Steamworks.SteamInventoryResult_t m_SteamInventoryResult_t;
	/// <summary>
	/// Each field holds only the latest handle of its kind, so a second request of the same kind
	/// before the first result arrives replaces the handle and the earlier result is no longer
	/// recognised.
	/// </summary>
	protected Steamworks.SteamInventoryResult_t m_SteamInventoryGenerateResult_t;
	protected Steamworks.SteamInventoryResult_t m_SteamInventoryTriggerDropResult_t;
	protected Steamworks.SteamInventoryResult_t m_SteamInventoryTriggerPromoResult_t;
	/// <summary>
	/// Consumes can overlap, so their handles are kept in a list; each is removed when its result
	/// arrives.
	/// </summary>
	protected List<Steamworks.SteamInventoryResult_t> m_SteamInventoryConsumeResult_t = new List<Steamworks.SteamInventoryResult_t>();
	
	//Player inventory
	private List<OutbreakItem> inventory = new List<OutbreakItem>();

	/// <summary>
	/// Keeping the object across scene loads keeps the inventory list and the registered callbacks
	/// from being lost on a scene change.
	/// </summary>
	void Start()
	{
		if (!SteamManager.Initialized)
		{
			Application.Quit();
		}
		else{
			DontDestroyOnLoad(this.gameObject);
			Debug.Log("SteamInventoryService :: Start() - Script loaded and will be used.");
		}
	}

	/// <summary>
	/// Editor-only debug keys: F7 consumes the full stack of the first one or two local items, F8
	/// requests a timed drop, F9 grants the test item set. F7 does nothing until a fetch has filled
	/// the list.
	/// </summary>
	void Update()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		
		if (Application.isEditor)
		{
			if (Input.GetKeyDown(KeyCode.F7))
			{
				//For testing consuming
				if (inventory.Count > 0) //be sure items have been gathered
				{
					Debug.Log("*********************");
					Debug.Log("Consuming: "+inventory[0].item.m_itemId+" in amount of "+inventory[0].item.m_unQuantity);
					ConsumeItem(inventory[0].item.m_itemId, inventory[0].item.m_unQuantity);
					if (inventory.Count > 1)
					{
						Debug.Log("Consuming: "+inventory[1].item.m_itemId+" in amount of "+inventory[1].item.m_unQuantity);
						ConsumeItem(inventory[1].item.m_itemId, inventory[1].item.m_unQuantity);
					}
				}
			}
			else if (Input.GetKeyDown(KeyCode.F8))
			{
				Debug.Log("*********************");
				Debug.Log("Checking for playtime trigger.");
				CheckAndAwardItem();
			}
			else if (Input.GetKeyDown(KeyCode.F9))
			{
				Debug.Log("*********************");
				Debug.Log("Awarding an inventory item.");
				GrantTestItem();
			}
		}
	}
	
	void OnEnable()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		
		m_GameID = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());
		
		// Callbacks are registered before the fetch so that its result is caught by
		// OnSteamInventoryResultReady.
		m_SteamInventoryDefinitionUpdate = Steamworks.Callback<Steamworks.SteamInventoryDefinitionUpdate_t>.Create(OnSteamInventoryDefinitionUpdate);
		m_SteamInventoryFullUpdate = Steamworks.Callback<Steamworks.SteamInventoryFullUpdate_t>.Create(OnSteamInventoryFullUpdate);
		m_SteamInventoryResultReady = Steamworks.Callback<Steamworks.SteamInventoryResultReady_t>.Create(OnSteamInventoryResultReady);
		
		FetchPlayerInventory();
	}
	
	void OnSteamInventoryDefinitionUpdate(Steamworks.SteamInventoryDefinitionUpdate_t pCallback)
	{
	}

	void OnSteamInventoryFullUpdate(Steamworks.SteamInventoryFullUpdate_t pCallback)
	{
	}
	
	void OnSteamInventoryResultReady(Steamworks.SteamInventoryResultReady_t pCallback)
	{
		// Removing from the list while enumerating it works only because the loop breaks straight
		// after; continuing the foreach would throw. A matched consume result still falls through
		// the chain below and reaches the final log.
		foreach(Steamworks.SteamInventoryResult_t handle in m_SteamInventoryConsumeResult_t)
		{
			if(handle == pCallback.m_handle)
			{
				m_SteamInventoryConsumeResult_t.Remove(handle);
				CheckConsume(pCallback);
				break;
			}
		}
		
		// Unlike the other branches, a full fetch does not return, so its result is also logged
		// below.
		if (pCallback.m_handle == m_SteamInventoryResult_t) //Handling the result from a full fetch of player inventory
		{
			Debug.Log("This was a full fetch of the inventory");
			ProcessAndUpdateInventory(pCallback);
		}
		else if (pCallback.m_handle == m_SteamInventoryTriggerDropResult_t)
		{
			Debug.Log("This was the result of a check for item drops based on playtime. Triggering an inventory refresh.");
			FetchPlayerInventory();
			return;
		}
		else if (pCallback.m_handle == m_SteamInventoryTriggerPromoResult_t)
		{
			Debug.Log("This was the result of a check for item drops based on promo item ownership. Triggering an inventory refresh.");
			FetchPlayerInventory();
			return;
		}
		else if (pCallback.m_handle == m_SteamInventoryGenerateResult_t)
		{
			Debug.Log("This was the result of dev-only item generation. Fetching a refresh of the player inventory");
			FetchPlayerInventory();
			return;
		}
		
		Debug.Log("Inside OnSteamInventoryResultReady Result: "+pCallback.m_result);
	}
	
	void OnSteamInventoryResult(Steamworks.SteamInventoryResult_t pCallback)
	{
	}
	
	void ProcessAndUpdateInventory(Steamworks.SteamInventoryResultReady_t pCallback)
	{
		// GetResultItems takes the buffer size in itemcount and writes back the number of items
		// actually filled, so the loop reads only that many; with 12 items, itemcount becomes 12
		// and 12 entries are added. If the call fails the old list stays as it was.
		uint itemcount = 4096;
		Steamworks.SteamItemDetails_t[] items = new Steamworks.SteamItemDetails_t[itemcount];
		if (Steamworks.SteamInventory.GetResultItems(pCallback.m_handle, items, ref itemcount))
		{
			inventory.Clear();
			for (uint i = 0; i < itemcount; i++)
			{
				inventory.Add(new OutbreakItem(items[i]));
			}
			Debug.Log("Player inventory has been updated from Steam!");
			
			Debug.Log("Inventory Item Count: "+inventory.Count);
		}
		
		// The scenes are notified even when the fetch failed, so they refresh from the unchanged
		// list.
		if (SceneManager.GetActiveScene().name == "SinglePlayer")
		{
			SinglePlayer sp = FindObjectOfType<SinglePlayer>();
			if (sp != null)
			{
				Debug.Log("Calling SinglePlayer update inventory method");
				sp.UpdateFromInventory();
			}
		}
		else if (SceneManager.GetActiveScene().name == "GameSetup")
		{
			NetworkManager nm = FindObjectOfType<NetworkManager>();
			if (nm != null)
			{
				Debug.Log("Calling NetworkManager update inventory method");
				nm.UpdateFromInventory();
			}
		}
	}
	
	public void FetchPlayerInventory()
	{
		// The result arrives later through OnSteamInventoryResultReady, matched by the stored
		// handle.
		Steamworks.SteamInventory.GetAllItems(out m_SteamInventoryResult_t);
	}
	
	/// <summary>
	/// Only rarity 0 sends a request, a timed drop for item definition 10; any other value does
	/// nothing. The result leads to a full refetch.
	/// </summary>
	public void CheckAndAwardItem(int rarity = 0)
	{
		//Provides grant item based on rarity table level
		if (rarity == 0)
		{
			if (Steamworks.SteamInventory.TriggerItemDrop(out m_SteamInventoryTriggerDropResult_t, new Steamworks.SteamItemDef_t(10)))
			{
				Debug.Log("Timed item drop success! Result: "+m_SteamInventoryTriggerDropResult_t.m_SteamInventoryResult);
			}
			else
			{
				Debug.Log("Timed item drop failed!");
			}
		}
	}
	
	/// <summary>
	/// The handle goes to its own field so the callback can recognise the result and refetch the
	/// inventory.
	/// </summary>
	public void CheckAndAwardPromoItems()
	{
		//Provides grant item based on the previous ownership of one of our other item promos
		if (Steamworks.SteamInventory.GrantPromoItems(out m_SteamInventoryTriggerPromoResult_t))
		{
			Debug.Log("Promo item award success! Result: "+m_SteamInventoryTriggerPromoResult_t.m_SteamInventoryResult);
		}
		else
		{
			Debug.Log("Promo item award failed!");
		}
	}
	
	public bool DoesPlayerHaveItem(Steamworks.SteamItemDef_t nItemId)
    {
		return DoesPlayerHaveItem(nItemId.m_SteamItemDef);
	}
	
	/// <summary>
	/// Linear search by item definition over the local list, so it reflects the last completed
	/// fetch and returns false before any fetch has finished.
	/// </summary>
	public bool DoesPlayerHaveItem(int item)
    {
		for (int i = 0; i < inventory.Count; i++)
		{
			if (inventory[i].item.m_iDefinition.m_SteamItemDef == item)
            {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Acts on the first local entry whose definition matches, asks Steam to consume quantity from
	/// that instance, and removes the whole entry locally at once; the list is rebuilt by the
	/// refetch that follows the consume result. Returns true whenever a match is found.
	/// </summary>
	public bool CheckIDAndConsumeItem(int id, uint quantity)
	{
		for (int i = 0; i < inventory.Count; i++)
		{
			if (inventory[i].item.m_iDefinition.m_SteamItemDef == id)
			{
				ConsumeItem(inventory[i].item.m_itemId, quantity);
				inventory.Remove(inventory[i]);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The handle is recorded only when Steam accepts the request, so false means no result will be
	/// tracked. The Contains check keeps a handle from being listed twice.
	/// </summary>
	public bool ConsumeItem(Steamworks.SteamItemInstanceID_t itemID, uint quantity)
    {
		Steamworks.SteamInventoryResult_t invRes = new Steamworks.SteamInventoryResult_t();
		if (Steamworks.SteamInventory.ConsumeItem(out invRes, itemID, quantity))
		{
			if (!m_SteamInventoryConsumeResult_t.Contains(invRes))
			{
				m_SteamInventoryConsumeResult_t.Add(invRes);
			}
			else
			{
				Debug.Log("Consume operation already queued.");
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// For each item in the consume result, every Player that is the local Photon owner or the main
	/// player gets the game item built from its definition. The inventory is refetched afterwards
	/// even if the items could not be read.
	/// </summary>
	void CheckConsume(Steamworks.SteamInventoryResultReady_t pCallback)
    {
		Debug.Log("The following items were consumed: ");
		uint itemcount = 4096;
		Steamworks.SteamItemDetails_t[] items = new Steamworks.SteamItemDetails_t[itemcount];
		if (Steamworks.SteamInventory.GetResultItems(pCallback.m_handle, items, ref itemcount))
		{
			for (uint i = 0; i < itemcount; i++)
			{
				Debug.Log("Item: "+items[i].m_iDefinition.m_SteamItemDef);
				Player[] players = FindObjectsOfType<Player>();
				foreach (Player p in players)
				{
					if (p.photonView.isMine || p.player.mainPlayer)
                    {
						Debug.Log ("Inside Consume - Adding item to player inventory");
						p.AddItemToInventory(BuildInventoryItem(items[i].m_iDefinition.m_SteamItemDef), true);
					}
				}
			}
		}
		FetchPlayerInventory();
	}
	
	/// <summary>
	/// Translates a Steam item definition into a game item name and count; for example definition
	/// 101 yields name 28 with count 9. Definitions not listed fall to default and return the item
	/// as newly constructed.
	/// </summary>
	InventoryItem BuildInventoryItem(int steamDef)
    {
		InventoryItem inv = new InventoryItem();
		switch(steamDef)
		{
			case 100:
				inv.name = 1;
				inv.count = 15;
				break;
			case 101:
				inv.name = 28;
				inv.count = 9;
				break;
			case 102:
				inv.name = 31;
				inv.count = 23;
				break;
			case 103:
				inv.name = 32;
				inv.count = 4;
				break;
			case 104:
				inv.name = 11;
				inv.count = 6;
				break;
			case 105:
				inv.name = 34;
				inv.count = 5;
				break;
			case 106:
				inv.name = 8;
				inv.count = 8;
				break;
			case 107:
				inv.name = 15;
				inv.count = 20;
				break;
			case 108:
				inv.name = 35;
				inv.count = 10;
				break;
			case 109:
				inv.name = 17;
				inv.count = 20;
				break;
			case 110:
				inv.name = 29;
				inv.count = 10;
				break;
			case 111:
				inv.name = 30;
				inv.count = 10;
				break;
			case 112:
				inv.name = 36;
				inv.count = 6;
				break;
			case 113:
				inv.name = 37;
				inv.count = 3;
				break;
			case 200:
				inv.name = 2;
				inv.count = 45;
				break;
			case 201:
				inv.name = 9;
				inv.count = 10;
				break;
			case 202:
				inv.name = 16;
				inv.count = 60;
				break;
			case 203:
				inv.name = 12;
				inv.count = 6;
				break;
			case 204:
				inv.name = 38;
				inv.count = 6;
				break;
			case 300:
				inv.name = 3;
				inv.count = 1;
				break;
			case 301:
				inv.name = 4;
				inv.count = 1;
				break;
			case 302:
				inv.name = 5;
				inv.count = 1;
				break;
			case 303:
				inv.name = 6;
				inv.count = 1;
				break;
			case 304:
				inv.name = 7;
				inv.count = 1;
				break;
			case 305:
				inv.name = 10;
				inv.count = 1;
				break;
			default:
				break;
		}
		
		return inv;
	}
	
	/// <summary>
	/// Requests 25 item definitions, three of each, via GenerateItems; the literal 25 passed as the
	/// count matches both array lengths. The result triggers a refetch.
	/// </summary>
	public void GrantTestItem()
	{
		//Use for dev-testing purposes in editor only
		if (!Application.isEditor)
		{
			return;
		}
	
		//Items
		Steamworks.SteamItemDef_t[] itemDefids = new Steamworks.SteamItemDef_t[25];
		uint[] quantity = new uint[25];
		
		itemDefids[0] = new Steamworks.SteamItemDef_t(100);
		itemDefids[1] = new Steamworks.SteamItemDef_t(200);
		itemDefids[2] = new Steamworks.SteamItemDef_t(300);
		
		itemDefids[3] = new Steamworks.SteamItemDef_t(101);
		itemDefids[4] = new Steamworks.SteamItemDef_t(102);
		itemDefids[5] = new Steamworks.SteamItemDef_t(103);
		itemDefids[6] = new Steamworks.SteamItemDef_t(104);
		itemDefids[7] = new Steamworks.SteamItemDef_t(105);
		itemDefids[8] = new Steamworks.SteamItemDef_t(106);
		itemDefids[9] = new Steamworks.SteamItemDef_t(107);
		itemDefids[10] = new Steamworks.SteamItemDef_t(108);
		itemDefids[11] = new Steamworks.SteamItemDef_t(109);
		itemDefids[12] = new Steamworks.SteamItemDef_t(110);
		itemDefids[13] = new Steamworks.SteamItemDef_t(111);
		itemDefids[14] = new Steamworks.SteamItemDef_t(201);
		itemDefids[15] = new Steamworks.SteamItemDef_t(202);
		itemDefids[16] = new Steamworks.SteamItemDef_t(203);
		
		itemDefids[17] = new Steamworks.SteamItemDef_t(301);
		itemDefids[18] = new Steamworks.SteamItemDef_t(302);
		itemDefids[19] = new Steamworks.SteamItemDef_t(303);
		itemDefids[20] = new Steamworks.SteamItemDef_t(304);
		itemDefids[21] = new Steamworks.SteamItemDef_t(305);
		
		itemDefids[22] = new Steamworks.SteamItemDef_t(112);
		itemDefids[23] = new Steamworks.SteamItemDef_t(113);
		itemDefids[24] = new Steamworks.SteamItemDef_t(204);
		
		for (int i = 0; i < itemDefids.Length; i++)
		{
			quantity[i] = 3;
		}
	
		//Grant the items that have been selected
		if (Steamworks.SteamInventory.GenerateItems(out m_SteamInventoryGenerateResult_t, itemDefids, quantity, (uint) 25))
		{
			Debug.Log("Inventory grant successful.");
		}
		else
		{
			Debug.Log("Inventory grant failed.");
		}
		Debug.Log("Requested new test items.");
	}
	
	/// <summary>
	/// Returns the live list itself, so callers see later fetches and any change they make affects
	/// this service.
	/// </summary>
	public List<OutbreakItem> GetInventory()
	{
		return inventory;
	}
	
	/// <summary>
	/// Wraps one SteamItemDetails_t, which carries the instance ID, definition and quantity read
	/// above.
	/// </summary>
	public class OutbreakItem
	{
		public Steamworks.SteamItemDetails_t item;
		
		public OutbreakItem()
		{
			
		}
		
		public OutbreakItem(Steamworks.SteamItemDetails_t i)
		{
			item = i;
		}
	}
}
