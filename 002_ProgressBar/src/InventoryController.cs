/*
 * Drives the local player's inventory screen: it shows eight slots plus status, and handles
 * selecting, equipping, using, dropping, combining and picking up items, from clicks on Unity UI
 * buttons and from Rewired buttons read in Update. A shared mode value (default, combination,
 * pickup) and the selected slot index on the player's inventory steer every action. Nearly every
 * action ends in SyncInventoryView, which rebuilds the whole screen from the inventory. Slot
 * changes are written both to the InventoryItem objects in the inventory array and to the local
 * Photon player's custom properties under 0-based "SlotNName" and "SlotNCount" keys.
 * RemoveInventorySpace packs items toward the front before most redraws, so slot indices can move
 * between calls.
 */
using System;
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryController : MonoBehaviour{
	/// <summary>
	/// Current screen state, holding one of the InventoryMode values; SelectSlot and
	/// SyncInventoryView branch on it, and most actions reset it to Default.
	/// </summary>
	public int mode;
	/// <summary>
	/// True while the screen is open; Update does nothing and SyncInventoryView returns early
	/// (unless forced) while it is false. Set by Enable and EnterPickupMode, cleared by ExitButton.
	/// </summary>
	public bool inUse;
	/// <summary>
	/// Set when a slot is chosen in default mode and cleared on exit; until then SyncInventoryView
	/// draws no crosshair and leaves the selected-item image and description empty, even if
	/// selectedItem holds an index.
	/// </summary>
	private bool firstSlotPress;
	
	/// <summary>
	/// Plain int constants, so they compare directly with the int mode field.
	/// </summary>
	private class InventoryMode{
		public const int Default = 0;
		public const int Combination = 1;
		public const int Pickup = 2;
	}
	
	/// <summary>
	/// Clips played through audioSource with PlayOneShot; reloadHandgunSFX is used for every reload
	/// and ammo merge, and equipItem also marks a consumed healing item.
	/// </summary>
	public AudioSource audioSource;
	public AudioClip selectItem;
	public AudioClip equipItem;
	public AudioClip combineItem;
	public AudioClip fail;
	public AudioClip unlockDoorSFX;
	public AudioClip reloadHandgunSFX;
	public AudioClip dropSFX;
	public AudioClip pickupSFX;
	
	private GameManager gameManager;
	/// <summary>
	/// The Player component whose transform gives the drop position and whose methods restore
	/// health, cast the use ray and add picked-up items; curPlayer, found by FindCurrentPlayer,
	/// holds the inventory and health data.
	/// </summary>
	public Player curPlayerScript;
	/// <summary>
	/// Refreshed by FindCurrentPlayer from the Player whose player data has mainPlayer set; Enable
	/// and the action methods read curPlayer.inventory directly, so a main player has to be found
	/// before the screen opens.
	/// </summary>
	public GamePlayer curPlayer;
	/// <summary>
	/// Reassigned in Awake to the scene object named InventoryView; its active state is what
	/// SyncInventoryView checks before touching any UI.
	/// </summary>
	public GameObject ingameMenus;

	/// <summary>
	/// Chosen by SyncInventoryView from gameManager.gameCharacter; Mason's logo is drawn at 1.3
	/// scale, the others at 1.
	/// </summary>
	public Sprite masonLogo;
	public Sprite alendraLogo;
	public Sprite ethanLogo;
	public Sprite quiesLogo;

	/// <summary>
	/// Slot containers; SelectInventorySlot only tests them for existence before moving focus to
	/// the matching button.
	/// </summary>
	private GameObject exit;
	private GameObject slot1;
	private GameObject slot2;
	private GameObject slot3;
	private GameObject slot4;
	private GameObject slot5;
	private GameObject slot6;
	private GameObject slot7;
	private GameObject slot8;
	/// <summary>
	/// Clickable slot buttons; their GameObject names are also what DetermineAndClickInventorySlot
	/// matches to find the focused slot.
	/// </summary>
	private GameObject slot1Button;
	private GameObject slot2Button;
	private GameObject slot3Button;
	private GameObject slot4Button;
	private GameObject slot5Button;
	private GameObject slot6Button;
	private GameObject slot7Button;
	private GameObject slot8Button;

	private GameObject equip;
	private GameObject use;
	private GameObject discard;
	private GameObject combine;
	/// <summary>
	/// Yes and No buttons of the pickup prompt shown on choiceBackground; yesChoice is briefly made
	/// non-interactable when the prompt opens.
	/// </summary>
	private GameObject yesChoice;
	private GameObject noChoice;
	private GameObject choiceBackground;
	private GameObject choiceText;

	private GameObject vitalSigns;
	private GameObject charLogo;
	private GameObject charLogoBig;

    /// <summary>
    /// The world item offered in pickup mode; while set, this client has marked it as contended.
    /// ExitButton and NoChoice release that claim, whereas YesChoice clears the field first so no
    /// release happens.
    /// </summary>
    private Item pickupItem;
    /// <summary>
    /// Seconds left before the Yes button becomes interactable again; set to 0.10 by
    /// EnterPickupMode and counted down in Update.
    /// </summary>
    private float yesChoiceTimer = 0.0f;

	/// <summary>
	/// Caches UI objects by name, wires all button listeners and registers with the GameManager.
	/// GameObject.Find only returns active objects, so this has to run while the inventory view is
	/// still active; the view is hidden only at the very end.
	/// </summary>
	void Awake(){
		//Global Variables
        	gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;

		choiceBackground = GameObject.Find("Choice Background");
		choiceText = GameObject.Find("Choice Text");

		//Buttons
		exit = GameObject.Find("Exit");
		slot1 = GameObject.Find("Slot1");
		slot2 = GameObject.Find("Slot2");
		slot3 = GameObject.Find("Slot3");
		slot4 = GameObject.Find("Slot4");
		slot5 = GameObject.Find("Slot5");
		slot6 = GameObject.Find("Slot6");
		slot7 = GameObject.Find("Slot7");
		slot8 = GameObject.Find("Slot8");
		slot1Button = GameObject.Find("Slot1Button");
		slot2Button = GameObject.Find("Slot2Button");
		slot3Button = GameObject.Find("Slot3Button");
		slot4Button = GameObject.Find("Slot4Button");
		slot5Button = GameObject.Find("Slot5Button");
		slot6Button = GameObject.Find("Slot6Button");
		slot7Button = GameObject.Find("Slot7Button");
		slot8Button = GameObject.Find("Slot8Button");

		equip = GameObject.Find("Equip Weapon");
		use = GameObject.Find("Use");
		discard = GameObject.Find("Discard");
		combine = GameObject.Find("Combine");

		//Combination Buttons
		yesChoice = GameObject.Find("Yes Choice");
		noChoice = GameObject.Find("No Choice");

		//Status Display
		vitalSigns = GameObject.Find("VitalSigns");
		charLogo = GameObject.Find("CharLogo");
		charLogoBig = GameObject.Find("CharLogoBig");

		//Actions
		exit.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		exit.GetComponent<Button>().onClick.AddListener(ExitButton);

		//Add listener for inventory slot buttons
		slot1Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(0); });
		// Each delegate captures a constant index, so Slot1Button to Slot8Button map to inventory
		// indices 0 to 7.
		slot2Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(1); });
		slot3Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(2); });
		slot4Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(3); });
		slot5Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(4); });
		slot6Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(5); });
		slot7Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(6); });
		slot8Button.GetComponent<Button>().onClick.AddListener(delegate { SelectSlot(7); });
		
		//Add listeners for option buttons
		equip.GetComponent<Button>().onClick.AddListener(EquipItem);
		use.GetComponent<Button>().onClick.AddListener(UseItem);
		discard.GetComponent<Button>().onClick.AddListener(DiscardButton);
		combine.GetComponent<Button>().onClick.AddListener(EnterCombinationMode);
		
		//Add listeners for combination option buttons
		yesChoice.GetComponent<Button>().onClick.AddListener(YesChoice);
		noChoice.GetComponent<Button>().onClick.AddListener(NoChoice);
		
		// The pickup prompt starts hidden; SyncInventoryView shows it only in pickup mode.
		choiceBackground.SetActive(false);
		
		// Registers this instance on the GameManager so code holding the manager can reach the
		// controller.
		gameManager.inventoryController = this;

		// Found before being hidden below, since a hidden object could no longer be found by name.
		ingameMenus = GameObject.Find("InventoryView");
		// With false, OptionsBarState never reads curPlayer, so it can run before any player has
		// been found; it disables all four option buttons.
		OptionsBarState(false);
		// Forced past the inUse check so the view is filled once while still active; it still
		// draws nothing outside a Photon room.
		SyncInventoryView(true);
		ingameMenus.SetActive(false);
	}

	/// <summary>
	/// Per-frame gamepad handling while the screen is open. Only in default mode do the Combine,
	/// InvUseEquip and Drop buttons act, each on whichever slot button currently has UI focus; in
	/// the other modes the UI buttons alone drive the screen. The pickup Yes-button delay is also
	/// counted down here.
	/// </summary>
	void Update() {
		if(!inUse){
			return;
		}
		
		if(mode == InventoryMode.Default){
			if(gameManager.rwPlayer.GetButtonDown("Combine")){
				if(DetermineAndClickInventorySlot()){
					EnterCombinationMode();
				}
			} else if(gameManager.rwPlayer.GetButtonDown("InvUseEquip")){
				if(DetermineAndClickInventorySlot()){
					// InvUseEquip picks the action by category in the same order as
					// OptionsBarState: weapons are equipped, ammo and the combine-only herb enter
					// combination mode, anything else is used.
					if(IsWeapon(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){ //Weapon
						EquipItem();
					} else if(IsAmmo(curPlayer.inventory.items[curPlayer.inventory.selectedItem]) || (IsHealing(curPlayer.inventory.items[curPlayer.inventory.selectedItem]) && IsCombineOnly(curPlayer.inventory.items[curPlayer.inventory.selectedItem]))){ //Ammo
						EnterCombinationMode();
					} else{ //Item
						UseItem();
					}
				}
			} else if(gameManager.rwPlayer.GetButtonDown("Drop")){
				if(DetermineAndClickInventorySlot()){
					DiscardButton();
				}
			}
		}

        // Counts down the delay started by EnterPickupMode; when it reaches zero the Yes button is
        // made interactable again.
        if(yesChoiceTimer > 0.0f)
        {
            yesChoiceTimer -= Time.deltaTime;
            if(yesChoiceTimer <= 0.0f && yesChoice)
            {
                yesChoice.GetComponent<Button>().interactable = true;
                // Selecting No first and then Yes makes the second call a real change of
                // selection, since Yes already held focus, so Yes gets a fresh select now that it
                // is interactable.
                EventSystem.current.SetSelectedGameObject(noChoice);
                EventSystem.current.SetSelectedGameObject(yesChoice);
            }
        }
    }
	
	/// <summary>
	/// Maps the UI-focused object to a slot, selects it silently with SelectSlot(n, true), then
	/// reports whether a slot from 0 to 7 is now selected. Returns false when nothing has focus or
	/// when the focused slot was empty, since SelectSlot then sets selectedItem to -1. If focus is
	/// on a non-slot object, selectedItem is left as it was and that earlier value decides the
	/// result.
	/// </summary>
	bool DetermineAndClickInventorySlot(){
		if(EventSystem.current.currentSelectedGameObject == null){
			return false;
		}
		switch(EventSystem.current.currentSelectedGameObject.name){
			case "Slot1Button":{ SelectSlot(0, true); break; }
			case "Slot2Button":{ SelectSlot(1, true); break; }
			case "Slot3Button":{ SelectSlot(2, true); break; }
			case "Slot4Button":{ SelectSlot(3, true); break; }
			case "Slot5Button":{ SelectSlot(4, true); break; }
			case "Slot6Button":{ SelectSlot(5, true); break; }
			case "Slot7Button":{ SelectSlot(6, true); break; }
			case "Slot8Button":{ SelectSlot(7, true); break; }
		}
		if(curPlayer.inventory.selectedItem >= 0 && curPlayer.inventory.selectedItem <= 7){
			return true;
		} else{
			return false;
		}
	}
	
	/// <summary>
	/// Rebuilds the whole inventory screen from curPlayer: character logo, name, health status,
	/// equipped-weapon image, the eight slots and the selected-item panel. Pass overrideSafety to
	/// refresh while inUse is false. In pickup mode it draws the prompt over dimmed, disabled slots
	/// and returns before the slot loop, so slot contents stay as last drawn.
	/// </summary>
	public void SyncInventoryView(bool overrideSafety = false){
		if(!overrideSafety && !inUse){
			return;
		}
		// All later lookups use GameObject.Find, which sees only active objects, so nothing is
		// drawn while the view is hidden; outside a Photon room nothing is drawn either.
		if(!ingameMenus.activeSelf || !PhotonNetwork.inRoom){
			return;
		}
		// If no main player has ever been found, curPlayer stays null and the method stops here.
		FindCurrentPlayer();
		if(curPlayer == null){
			return;
		}

		// The logo follows gameManager.gameCharacter, while the name text below uses
		// curPlayer.character. Quies uses the small charLogo object; the other three use
		// charLogoBig.
		switch(gameManager.gameCharacter){
			case Character.MASON:{ //Mason
				charLogo.SetActive(false);
				charLogoBig.SetActive(true);
				charLogoBig.GetComponent<Image>().sprite = masonLogo;
				charLogoBig.GetComponent<Image>().transform.localScale = new Vector3(1.3f, 1.3f, charLogoBig.GetComponent<Image>().transform.localScale.z);
				break;
			}
			case Character.ALENDRA:{ //Alendra
				charLogo.SetActive(false);
				charLogoBig.SetActive(true);
				charLogoBig.GetComponent<Image>().sprite = alendraLogo;
				charLogoBig.GetComponent<Image>().transform.localScale = new Vector3(1f, 1f, charLogoBig.GetComponent<Image>().transform.localScale.z);
				break;
			}
			case Character.ETHAN:{ //Ethan
				charLogo.SetActive(false);
				charLogoBig.SetActive(true);
				charLogoBig.GetComponent<Image>().sprite = ethanLogo;
				charLogoBig.GetComponent<Image>().transform.localScale = new Vector3(1f, 1f, charLogoBig.GetComponent<Image>().transform.localScale.z);
				break;
			}
			case Character.QUIES:{ //Quies
				charLogoBig.SetActive(false);
				charLogo.SetActive(true);
				charLogo.GetComponent<Image>().sprite = quiesLogo;
				charLogoBig.GetComponent<Image>().transform.localScale = new Vector3(1f, 1f, charLogoBig.GetComponent<Image>().transform.localScale.z);
				break;
			}
		}
		
		// Compacting first means the slots and equip index drawn below match the packed inventory.
		RemoveInventorySpace();

		GameObject.Find("PlayerNameText").GetComponent<Text>().text = gameManager.CharacterName(curPlayer.character);
		// Casting both to float avoids integer division. Example: health 40 of maxHealth 100 gives
		// 0.40, not below 0.30 but below 0.50, so the status reads Caution; poison overrides every
		// health band.
		float healthPercent = (float)curPlayer.health/(float)curPlayer.maxHealth;
		if(curPlayer.poisoned){
			vitalSigns.GetComponent<Image>().color = new Color32(255, 32, 240, 190);
			GameObject.Find("HealthText").GetComponent<Text>().text = "Poison";
		} else if(healthPercent < 0.30f){
			vitalSigns.GetComponent<Image>().color = new Color32(255, 0, 0, 190);
			GameObject.Find("HealthText").GetComponent<Text>().text = "Danger";
		} else if(healthPercent < 0.50f){
			vitalSigns.GetComponent<Image>().color = new Color32(255, 162, 0, 190);
			GameObject.Find("HealthText").GetComponent<Text>().text = "Caution";
		} else if(healthPercent < 0.75f){
			vitalSigns.GetComponent<Image>().color = new Color32(255, 255, 0, 190);
			GameObject.Find("HealthText").GetComponent<Text>().text = "Warning";
		} else{
			vitalSigns.GetComponent<Image>().color = new Color32(0, 255, 0, 190);
			GameObject.Find("HealthText").GetComponent<Text>().text = "Fine";
		}
		
		GameObject.Find("EquipText").GetComponent<Text>().text = string.Empty;
		
		// Only indices 0 to 7 count as an equipped slot; -1 or anything else shows the transparent
		// sprite.
		if(curPlayer.inventory.equippedItem >= 0 && curPlayer.inventory.equippedItem < 8){
			GameObject.Find("EquipImage").GetComponent<Image>().sprite = gameManager.NameToSprite(curPlayer.inventory.items[curPlayer.inventory.equippedItem].name);
		} else{
			GameObject.Find("EquipImage").GetComponent<Image>().sprite = gameManager.transparentSprite;
		}
		
		// Pickup overlay: every slot button and every option button, Exit included, is disabled so
		// only Yes and No can be used. Slots 5 and 6 get the normal slot colour for Quies and a
		// faint colour for the others.
		if(mode == InventoryMode.Pickup){
			choiceBackground.SetActive(true);
			slot1Button.GetComponent<Image>().color = new Color32(20, 32, 80, 255);
			slot1Button.GetComponent<Button>().enabled = false;
			slot2Button.GetComponent<Image>().color = new Color32(20, 32, 80, 255);
			slot2Button.GetComponent<Button>().enabled = false;
			slot3Button.GetComponent<Image>().color = new Color32(20, 32, 80, 255);
			slot3Button.GetComponent<Button>().enabled = false;
			slot4Button.GetComponent<Image>().color = new Color32(20, 32, 80, 255);
			slot4Button.GetComponent<Button>().enabled = false;
			if(curPlayer.character == Character.QUIES){
				slot5Button.GetComponent<Image>().color = new Color32(20, 32, 80, 255);
				slot6Button.GetComponent<Image>().color = new Color32(20, 32, 80, 255);
			} else{
				slot5Button.GetComponent<Image>().color = new Color32(50, 75, 75, 50);
				slot6Button.GetComponent<Image>().color = new Color32(50, 75, 75, 50);
			}
			slot5Button.GetComponent<Button>().enabled = false;
			slot6Button.GetComponent<Button>().enabled = false;
			slot7Button.GetComponent<Image>().color = new Color32(32, 32, 32, 0);
			slot7Button.GetComponent<Button>().enabled = false;
			slot8Button.GetComponent<Image>().color = new Color32(32, 32, 32, 0);
			slot8Button.GetComponent<Button>().enabled = false;
			
			equip.GetComponent<Button>().interactable = false;
			combine.GetComponent<Button>().interactable = false;
			use.GetComponent<Button>().interactable = false;
			exit.GetComponent<Button>().interactable = false;
			discard.GetComponent<Button>().interactable = false;
			
			// pickupItem is set here because EnterPickupMode assigns it before switching to pickup
			// mode.
			GameObject.Find("Selected Image").GetComponent<Image>().sprite = gameManager.NameToSprite(pickupItem.item.name);
			GameObject.Find("Selected Description").GetComponent<Text>().text = gameManager.NameToDescription(pickupItem.item.name);
			choiceText.GetComponent<Text>().text = "Will you pick up the <color=yellow>" + gameManager.NameToName(pickupItem.item.name) + "</color>?";
			
			return;
		}
		
		if(choiceBackground.activeSelf){
			choiceBackground.SetActive(false);
		}
		
		// UI objects are named Slot1 to Slot8, so the loop runs 1 to 8 and indexes the inventory
		// with i - 1, while Photon property keys elsewhere use the 0-based index.
		for(int i = 1; i <= 8; i++){
			GameObject.Find("Slot" + i.ToString() + "Crosshair").GetComponent<Image>().sprite = gameManager.transparentSprite;
			GameObject.Find("Slot" + i.ToString()).GetComponent<Image>().enabled = false;
			GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Button>().enabled = true;
			ColorBlock colorBlock = GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Button>().colors;
			GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
			colorBlock.disabledColor = new Color32(0, 0, 255, 0);
			colorBlock.normalColor = new Color32(20, 32, 80, 255);
			
			bool prominentColor = false;
			
			colorBlock.highlightedColor = new Color(80.0f/255.0f, 30.0f/255.0f, 0.0f, 1.0f);
			
			// The crosshair marks the selected slot only after a slot press; in combination mode
			// that slot also gets a green normal colour, which prominentColor keeps from being
			// overwritten later.
			if(i - 1 == curPlayer.inventory.selectedItem && firstSlotPress){
				if(mode == InventoryMode.Combination){
					colorBlock.normalColor = new Color32(60, 100, 60, 255);
					GameObject.Find("Slot" + i.ToString() + "Crosshair").GetComponent<Image>().sprite = gameManager.crosshairSprite;
					prominentColor = true;
				} else{	
					GameObject.Find("Slot" + i.ToString() + "Crosshair").GetComponent<Image>().sprite = gameManager.crosshairSprite;
				}
			}
			
			// In combination mode each other slot's highlight previews combining it with the
			// selected item: green when IsValidCombination accepts the pair, red when not. Empty
			// slots always fail that check and show red.
			if(mode == InventoryMode.Combination){
				if(i - 1 != curPlayer.inventory.selectedItem){
					InventoryItem primary; InventoryItem secondary;
					if(IsValidCombination(curPlayer.inventory.items[curPlayer.inventory.selectedItem], curPlayer.inventory.items[i - 1], out primary, out secondary)){
						colorBlock.highlightedColor = new Color32(60, 100, 60, 255);
					} else{
						colorBlock.highlightedColor = new Color32(100, 30, 30, 255);
					}
				} else{
					colorBlock.highlightedColor = new Color(80.0f/255.0f, 30.0f/255.0f, 0.0f, 1.0f);
				}
			}
			
			// Empty slots beyond inventorySize are drawn transparent with their buttons disabled;
			// empty slots within it show the input field background and stay clickable.
			if(curPlayer.inventory.items[i - 1].name == Items.DefaultItem ){
				if(i > curPlayer.inventory.inventorySize){
					GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Image>().sprite = gameManager.transparentSprite;
				} else{
					GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Image>().sprite = gameManager.inputFieldBackground;
				}
				GameObject.Find("Slot" + i.ToString() + "Name").GetComponent<Text>().text = string.Empty;
				GameObject.Find("Slot" + i.ToString() + "Count").GetComponent<Text>().text = string.Empty;
				GameObject.Find("Slot" + i.ToString() + "Image").GetComponent<Image>().sprite = gameManager.transparentSprite;
				
				if(i > curPlayer.inventory.inventorySize){
					GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Button>().enabled = false;
				} else{
					colorBlock.normalColor = new Color32(20, 32, 80, 255);
					GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Button>().colors = colorBlock;
				}
			} else{
				if(!prominentColor){
					colorBlock.normalColor = new Color32(20, 32, 80, 255);
				}
				GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Button>().enabled = true;
				GameObject.Find("Slot" + i.ToString() + "Button").GetComponent<Button>().colors = colorBlock;
				
				// The equipped slot is labelled E in its name text; other filled slots show no
				// name.
				if(i - 1 == curPlayer.inventory.equippedItem){
					GameObject.Find("Slot" + i.ToString() + "Name").GetComponent<Text>().text = "E";
				} else{
					GameObject.Find("Slot" + i.ToString() + "Name").GetComponent<Text>().text = string.Empty;
				}
				if(gameManager.ShouldDisplayItemCount(curPlayer.inventory.items[i - 1].name)){
					GameObject.Find("Slot" + i.ToString() + "Count").GetComponent<Text>().text = curPlayer.inventory.items[i - 1].count.ToString();
				} else{
					GameObject.Find("Slot" + i.ToString() + "Count").GetComponent<Text>().text = string.Empty;
				}
				GameObject.Find("Slot" + i.ToString() + "Image").GetComponent<Image>().sprite = gameManager.NameToSprite(curPlayer.inventory.items[i - 1].name);
			}
		}
		
		exit.GetComponent<Button>().interactable = true;

		// Option buttons are enabled only in default mode with a slot selected; OptionsBarState
		// then decides each one by item category.
		if(curPlayer.inventory.selectedItem == -1 || mode != InventoryMode.Default){
			OptionsBarState(false);
		} else{
			OptionsBarState(true);
		}

		// The selected-item panel is filled only after a slot press and only for an index from 0
		// to 7.
		if(!firstSlotPress || curPlayer.inventory.selectedItem < 0 || curPlayer.inventory.selectedItem > 7){
			GameObject.Find("Selected Image").GetComponent<Image>().sprite = gameManager.transparentSprite;
			GameObject.Find("Selected Description").GetComponent<Text>().text = string.Empty;
		} else{
			GameObject.Find("Selected Image").GetComponent<Image>().sprite = gameManager.NameToSprite(curPlayer.inventory.items[curPlayer.inventory.selectedItem].name);
			GameObject.Find("Selected Description").GetComponent<Text>().text = gameManager.NameToDescription(curPlayer.inventory.items[curPlayer.inventory.selectedItem].name);
		}
	}
	
	/// <summary>
	/// Sets which of Equip, Combine, Use and Discard are interactable. With enabled true and a
	/// valid selection the item's category decides: weapons can be equipped and, unless melee,
	/// combined, but not discarded while equipped; ammo and the combine-only herb can only be
	/// combined or discarded; other healing items can be used and, for some herbs, combined;
	/// anything else can be used or discarded.
	/// </summary>
	public void OptionsBarState(bool enabled){
		if(enabled && curPlayer.inventory.selectedItem >= 0 && curPlayer.inventory.selectedItem <= 7){
			//Is Weapon
			if(IsWeapon(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){
				equip.GetComponent<Button>().interactable = true;
				if(IsMeleeWeapon(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){
					combine.GetComponent<Button>().interactable = false;
				} else{
					combine.GetComponent<Button>().interactable = true;
				}
				use.GetComponent<Button>().interactable = false;
				if(curPlayer.inventory.selectedItem != curPlayer.inventory.equippedItem){
					discard.GetComponent<Button>().interactable = true;
				} else{
					discard.GetComponent<Button>().interactable = false;
				}
			} else if(IsAmmo(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){ //Is Ammo
				equip.GetComponent<Button>().interactable = false;
				combine.GetComponent<Button>().interactable = true;
				use.GetComponent<Button>().interactable = false;
				discard.GetComponent<Button>().interactable = true;
			} else if(IsHealing(curPlayer.inventory.items[curPlayer.inventory.selectedItem]) && IsCombineOnly(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){ //Is Combine-Only Healing
				equip.GetComponent<Button>().interactable = false;
				combine.GetComponent<Button>().interactable = true;
				use.GetComponent<Button>().interactable = false;
				discard.GetComponent<Button>().interactable = true;
			} else if(IsHealing(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){ //Is Healing
				equip.GetComponent<Button>().interactable = false;
				if(IsHealingCombine(curPlayer.inventory.items[curPlayer.inventory.selectedItem])){
					combine.GetComponent<Button>().interactable = true;
				} else{
					combine.GetComponent<Button>().interactable = false;
				}
				use.GetComponent<Button>().interactable = true;
				discard.GetComponent<Button>().interactable = true;
			} else{ //Is Normal Item
				equip.GetComponent<Button>().interactable = false;
				combine.GetComponent<Button>().interactable = false;
				use.GetComponent<Button>().interactable = true;
				discard.GetComponent<Button>().interactable = true;
			}
		} else{
			// Reached for enabled false, and also for enabled true without a valid selection, in
			// which case all four buttons are enabled.
			equip.GetComponent<Button>().interactable = enabled;
			combine.GetComponent<Button>().interactable = enabled;
			use.GetComponent<Button>().interactable = enabled;
			discard.GetComponent<Button>().interactable = enabled;
		}
	}
	
	/// <summary>
	/// Scans every Player in the scene and takes the first whose player data is flagged mainPlayer.
	/// If none is flagged, curPlayer keeps whatever it held before.
	/// </summary>
	void FindCurrentPlayer(){
		Player[] allPlayers = FindObjectsOfType(typeof(Player)) as Player[];
		for(int i = 0; i < allPlayers.Length; i++){
			if(allPlayers[i].player.mainPlayer){
				curPlayer = allPlayers[i].player;
				break;
			}
		}
	}
	
	/// <summary>
	/// Opens the screen: blocks player actions, shows the view, clears the selection, draws, then
	/// focuses a slot. The view is activated before SyncInventoryView because that method draws
	/// nothing while it is hidden.
	/// </summary>
	public void Enable(){
		curPlayer.blockPlayerAction = true;
		ingameMenus.SetActive(true);
		inUse = true;
		curPlayer.inventory.selectedItem = -1;
		SyncInventoryView();
		// Compacts the inventory and puts UI focus on slot 1, since the selection was just cleared
		// to -1.
		FindValidSlot();
	}
	
	/// <summary>
	/// Closes the screen from any mode. A pending pickup is released, mode and firstSlotPress are
	/// reset and the view is redrawn while still active, so it opens clean next time; then it is
	/// hidden, the game resumed and other clients told through the UpdateAHAIcon RPC.
	/// </summary>
	public void ExitButton(){
		if(pickupItem){
			pickupItem.SetContention(false, PhotonNetwork.player.ID);
			pickupItem = null;
		}
		firstSlotPress = false;
		mode = InventoryMode.Default;
		SyncInventoryView();
		exit.GetComponent<Button>().interactable = true;
		if(exit){
			// Focus is left on Exit when the view is hidden.
			EventSystem.current.SetSelectedGameObject(exit);
		}
		ingameMenus.SetActive(false);
		inUse = false;
		gameManager.ResumeGame();
		gameManager.photonView.RPC("UpdateAHAIcon", PhotonTargets.Others);
	}
	
	/// <summary>
	/// Compacts the inventory and moves UI focus to the selected slot, or to slot 1 when nothing is
	/// selected, then redraws. Only focus moves; selectedItem is not changed here.
	/// </summary>
	void FindValidSlot(){
		RemoveInventorySpace();
		if(curPlayer.inventory.selectedItem != -1){
			SelectInventorySlot(curPlayer.inventory.selectedItem);
		} else{
			SelectInventorySlot(0);
		}
		SyncInventoryView();
	}
	
	/// <summary>
	/// Finds the first non-empty slot within inventorySize, clears the selection and gives that
	/// slot UI focus; returns false when every slot up to inventorySize is empty.
	/// </summary>
	bool FindNextSlot(){
		for(int i = 0; i < curPlayer.inventory.inventorySize; i++){
			if(curPlayer.inventory.items[i].name != Items.DefaultItem){
				curPlayer.inventory.selectedItem = -1;
				SelectInventorySlot(i);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves EventSystem focus to the button of slot i (0 to 7); any other value does nothing. The
	/// existence check is on the slot container, not the button.
	/// </summary>
	void SelectInventorySlot(int i){
		if(i == 0){
			if(slot1){
				EventSystem.current.SetSelectedGameObject(slot1Button);
			}
		} else if(i == 1){
			if(slot2){
				EventSystem.current.SetSelectedGameObject(slot2Button);
			}
		} else if(i == 2){
			if(slot3){
				EventSystem.current.SetSelectedGameObject(slot3Button);
			}
		} else if(i == 3){
			if(slot4){
				EventSystem.current.SetSelectedGameObject(slot4Button);
			}
		} else if(i == 4){
			if(slot5){
				EventSystem.current.SetSelectedGameObject(slot5Button);
			}
		} else if(i == 5){
			if(slot6){
				EventSystem.current.SetSelectedGameObject(slot6Button);
			}
		} else if(i == 6){
			if(slot7){
				EventSystem.current.SetSelectedGameObject(slot7Button);
			}
		} else if(i == 7){
			if(slot8){
				EventSystem.current.SetSelectedGameObject(slot8Button);
			}
		}
	}
	
	/// <summary>
	/// Handles a slot press, from a click or from DetermineAndClickInventorySlot with noAudio true.
	/// An empty slot cancels combination mode with the fail sound, or just clears the selection. In
	/// combination mode a filled slot is combined with the selected item. Otherwise the slot
	/// becomes selected, the options bar is set up and focus jumps to the item's main action
	/// button.
	/// </summary>
	void SelectSlot(int slot, bool noAudio = false){
		FindCurrentPlayer();
		if(slot < 0 || slot > 7){
			return;
		}
		if(curPlayer.inventory.items[slot].name == Items.DefaultItem){
			if(mode == InventoryMode.Combination){
				mode = InventoryMode.Default;
				audioSource.PlayOneShot(fail);
			} else{
				audioSource.PlayOneShot(selectItem);
			}
			curPlayer.inventory.selectedItem = -1;
			SyncInventoryView();
		} else if(mode == InventoryMode.Combination){
				// The item chosen before entering combination mode is passed first and the pressed
				// slot second; IsValidCombination decides which is primary, so pressing order does
				// not change the result.
				CombineItems(curPlayer.inventory.items[curPlayer.inventory.selectedItem], curPlayer.inventory.items[slot]);
				curPlayer.inventory.selectedItem = -1;
				SyncInventoryView();
		} else{
			if(!noAudio){
				audioSource.PlayOneShot(selectItem);
			}
			curPlayer.inventory.selectedItem = slot;
			firstSlotPress = true;
			OptionsBarState(true);
			// Focus goes to the same action that InvUseEquip would run in Update: Equip for
			// weapons, Combine for ammo and the combine-only herb, Use for the rest.
			if(IsWeapon(curPlayer.inventory.items[slot])){
				if(equip){
                    EventSystem.current.SetSelectedGameObject(equip);
				}
			} else if(IsAmmo(curPlayer.inventory.items[slot])){
				if(combine){
                    EventSystem.current.SetSelectedGameObject(combine);
				}
			} else if(IsHealing(curPlayer.inventory.items[slot]) && IsCombineOnly(curPlayer.inventory.items[slot])){
				if(combine){
                    EventSystem.current.SetSelectedGameObject(combine);
				}
			} else{
				if(use){
                    EventSystem.current.SetSelectedGameObject(use);
				}
			}
			SyncInventoryView();
		}
	}
	
	/// <summary>
	/// Toggles the selected slot as the equipped weapon: choosing the equipped slot unequips it
	/// (equippedItem becomes -1), any other allowed weapon becomes equipped. Invalid selections,
	/// empty slots and non-weapons end through ResetInventory with the fail sound.
	/// </summary>
	void EquipItem(){
		mode = InventoryMode.Default;
		if(curPlayer.inventory.selectedItem < 0 || curPlayer.inventory.selectedItem > 7){ //Invalid
			ResetInventory();
			return;
		}
		FindCurrentPlayer();
		int tempSlot = curPlayer.inventory.selectedItem;
		if(curPlayer.inventory.items[tempSlot].name == Items.DefaultItem){ //Invalid
			ResetInventory();
			return;
		}
		// This list is kept apart from IsWeapon, which the options bar uses; both hold the same
		// fourteen names, so a new weapon name has to appear in both to be offered and accepted.
		if(curPlayer.inventory.items[tempSlot].name != Items.Handgun && 
		curPlayer.inventory.items[tempSlot].name != Items.Pistol && 
		curPlayer.inventory.items[tempSlot].name != Items.Shotgun && 
		curPlayer.inventory.items[tempSlot].name != Items.ShotgunB && 
		curPlayer.inventory.items[tempSlot].name != Items.Magnum && 
		curPlayer.inventory.items[tempSlot].name != Items.AssaultRifle && 
		curPlayer.inventory.items[tempSlot].name != Items.AssaultRifleB && 
		curPlayer.inventory.items[tempSlot].name != Items.GrenadeLauncherA && 
		curPlayer.inventory.items[tempSlot].name != Items.GrenadeLauncherB && 
		curPlayer.inventory.items[tempSlot].name != Items.Knife && 
		curPlayer.inventory.items[tempSlot].name != Items.Pick && 
		curPlayer.inventory.items[tempSlot].name != Items.Axe && 
		curPlayer.inventory.items[tempSlot].name != Items.PistolB && 
		curPlayer.inventory.items[tempSlot].name != Items.PistolC){
			ResetInventory();
			gameManager.inspectionController.Enable("You cannot equip the <color=yellow>" + gameManager.NameToName(curPlayer.inventory.items[tempSlot].name) + "</color> as a weapon.", 3.0f);
			return;
		}
		if(curPlayer.inventory.equippedItem == tempSlot){
			curPlayer.inventory.equippedItem = -1;
		} else{
			curPlayer.inventory.equippedItem = tempSlot;
		}
		audioSource.PlayOneShot(equipItem);
		OptionsBarState(false);
		// Focus stays on the slot just toggled, while the selection is cleared so the options bar
		// goes inactive.
		SelectInventorySlot(tempSlot);
		curPlayer.inventory.selectedItem = -1;
		SyncInventoryView();
	}
	
	/// <summary>
	/// Empties slot id and publishes that to the player's Photon properties, then redraws.
	/// Out-of-range or already-empty slots are ignored.
	/// </summary>
	void ThrowAwayItem(int id){
		if(id < 0 || id > 7){
			return;
		}
		if(curPlayer.inventory.items[id].name == Items.DefaultItem){
			return;
		}

		// A new object is stored instead of changing the old one, so any other reference to the
		// previous InventoryItem keeps its values.
		curPlayer.inventory.items[id] = new InventoryItem(Items.DefaultItem, 0);
		SetPlayerProperty("Slot" + id.ToString() + "Name", Items.DefaultItem);
		SetPlayerProperty("Slot" + id.ToString() + "Count", 0);
		
		SyncInventoryView();
	}
	
	/// <summary>
	/// Leaves combination mode, drops the selected slot, then clears the selection and redraws.
	/// </summary>
	void DiscardButton(){
		mode = InventoryMode.Default;
		DiscardItem(curPlayer.inventory.selectedItem);
		curPlayer.inventory.selectedItem = -1;
		SyncInventoryView();
	}
	
	/// <summary>
	/// Drops the item in slot id as a scene prefab at the player's position, then empties the slot
	/// and compacts. An empty slot, or an item with no prefab, returns silently without a sound.
	/// </summary>
	void DiscardItem(int id){
		if(id < 0 || id > 7){ //Invalid
			ResetInventory();
			return;
		}
		// The equipped slot is refused with a message and the fail sound.
		if(curPlayer.inventory.equippedItem == id){ //Equipped
			ResetInventory();
			gameManager.inspectionController.Enable("You cannot drop the <color=yellow>" + gameManager.NameToName(curPlayer.inventory.items[id].name) + "</color> because it is currently equipped.", 3.0f);
			return;
		}
		InventoryItem instItem = curPlayer.inventory.items[id];
		if(instItem.name == Items.DefaultItem){
			return;
		}
		string prefab = gameManager.ItemToPrefab(instItem.name);
		if(prefab == string.Empty){
			return;
		}
		gameManager.inspectionController.Enable("You dropped the <color=yellow>" + gameManager.NameToName(instItem.name) + "</color> on the ground.", 3.0f);
		// The spawned prefab is given instItem.count so the dropped item keeps its amount.
		curPlayerScript.InstantiateScenePrefab(prefab, curPlayerScript.transform.position, instItem.count);
		ThrowAwayItem(id);
		OptionsBarState(false);
		// FindValidSlot closes the gap just left and moves focus back onto a slot.
		FindValidSlot();
		audioSource.PlayOneShot(dropSFX);
	}
	
	/// <summary>
	/// Healing items are consumed through SpendItem; any other item is tried on a door in front of
	/// the player. Invalid state ends through ResetInventory with the fail sound.
	/// </summary>
	void UseItem(){
		mode = InventoryMode.Default;
		FindCurrentPlayer();
		if(curPlayer == null){
			ResetInventory();
			return;
		}
		if(curPlayer.inventory.selectedItem < 0 || curPlayer.inventory.selectedItem > 7){
			ResetInventory();
			return;
		}
		InventoryItem itemToTry = curPlayer.inventory.items[curPlayer.inventory.selectedItem];
		if(itemToTry == null){
			return;
		} else if(itemToTry.name == Items.AidSpray || itemToTry.name == Items.GreenHerb || itemToTry.name == Items.PurpleHerb || itemToTry.name == Items.BlueHerb || itemToTry.name == Items.GoldHerb){
			SpendItem(itemToTry);
			return;
		}
		
		// Looks for objects in front of the player tagged Interactable or Door; only the first hit
		// tagged Door is acted on. When hits exist but none is a Door, the method ends with no
		// message or sound.
		RaycastHit2D[] hits = curPlayerScript.isInFront("Interactable", "Door");
		if(hits != null && hits.Length > 0){
			for(int i = 0; i < hits.Length; i++){
				if(hits[i].collider.tag == "Door"){
					GameObject instObject = hits[i].collider.gameObject;
					Door script = instObject.GetComponent<Door>();
					if(script == null){ //Not a valid door
						return;
					}
					// consumeItem is read before TryItem runs, so the value in place at the
					// attempt decides whether the item is used up.
					bool shouldDestroy = script.consumeItem;
					if(script.TryItem(itemToTry.name)){ //Puzzle was solved
						if(gameManager.GetSteamStats() != null){
							gameManager.GetSteamStats().IncrementStat(Stats.STAT_PUZZLE_USED);
						}
						gameManager.inspectionController.Enable("You used the <color=yellow>" + gameManager.NameToName(itemToTry.name) + "</color>.", 3.0f);
						// The slot's existing object is cleared in place and published; the gap is
						// left for the next compaction.
						if(shouldDestroy){
							itemToTry.name = Items.DefaultItem;
							itemToTry.count = 0;
							SetPlayerProperty("Slot" + curPlayer.inventory.selectedItem.ToString() + "Name", Items.DefaultItem);
							SetPlayerProperty("Slot" + curPlayer.inventory.selectedItem.ToString() + "Count", 0);
						}
						audioSource.PlayOneShot(unlockDoorSFX);
						// A successful use closes the whole inventory screen.
						ExitButton();
					} else{ //Puzzle was not solved
						ResetInventory();
						gameManager.inspectionController.Enable("You can't use the <color=yellow>" + gameManager.NameToName(itemToTry.name) + "</color> to overcome this obstacle.", 3.0f);
					}
					return;
				}
			}
		} else{
			ResetInventory();
			gameManager.inspectionController.Enable("There's nothing in front of you to use the <color=yellow>" + gameManager.NameToName(itemToTry.name) + "</color>.", 3.0f);
		}
	}

	/// <summary>
	/// Applies a healing item's effect and, if it had one, empties the whole selected slot through
	/// ThrowAwayItem whatever its count. AidSpray and PurpleHerb pass maxHealth to RestoreHealth,
	/// GreenHerb passes 30, BlueHerb only clears poison and GoldHerb does both; when RestoreHealth
	/// returns false, or BlueHerb finds no poison, a message is shown and the item is kept. Other
	/// names return with no effect.
	/// </summary>
	public void SpendItem(InventoryItem item){
		if(item.name == Items.AidSpray || item.name == Items.PurpleHerb){ //First Aid Spray or Of All Trades (full)
			if(!curPlayerScript.RestoreHealth(curPlayer.maxHealth)){ //Already at full health
				gameManager.inspectionController.Enable("You're in perfect health.<BR>There is no reason to use the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
				// ResetInventory(false) skips the fail sound here, while the BlueHerb branch below
				// plays it.
				ResetInventory(false);
				return;
			} else{
				gameManager.inspectionController.Enable("You've regained all health by using the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
			}
		} else if(item.name == Items.GreenHerb){ //Healing Herb (small)
			if(!curPlayerScript.RestoreHealth(30)){ //Already at full health
				gameManager.inspectionController.Enable("You're in perfect health.<BR>There is no reason to use the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
				ResetInventory(false);
				return;
			} else{
				gameManager.inspectionController.Enable("You've regained some health by using the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
			}
		} else if(item.name == Items.BlueHerb){ //Antidote Herb
			if(curPlayerScript.player.poisoned){
				gameManager.inspectionController.Enable("You've cured your poison by using the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
				curPlayer.poisoned = false;
				SetPlayerProperty("Poison", 0);
			} else{
				gameManager.inspectionController.Enable("You aren't poisoned.<BR>There is no reason to use the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
				ResetInventory();
				return;
			}
		} else if(item.name == Items.GoldHerb){ //Cure All Daubs
			//Perform Heal If Possible
			if(!curPlayerScript.RestoreHealth(curPlayer.maxHealth) && !curPlayer.poisoned){ //Already at full health
				// RestoreHealth is called first, so GoldHerb heals before the poison flag is
				// checked; the item is kept only when RestoreHealth returned false and the player
				// is not poisoned.
				gameManager.inspectionController.Enable("You're aren't damaged or poisoned.<BR>There is no reason to use the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
				ResetInventory(false);
				return;
			}
			
			//Perform Antidote
			curPlayer.poisoned = false;
			// The poison flag is cleared locally and in the Photon property, even when the player
			// was only damaged.
			SetPlayerProperty("Poison", 0);
			gameManager.inspectionController.Enable("You've regained all health and removed any status ailments<BR>by using the <color=yellow>" + gameManager.NameToName(item.name) + "</color>.", 3.0f);
		} else{
			return;
		}
		
		if(gameManager.GetSteamStats() != null){
			gameManager.GetSteamStats().IncrementStat(Stats.STAT_HEAL_USED);
		}
		// selectedItem still names the slot being used here; it is cleared only after
		// FindValidSlot.
		ThrowAwayItem(curPlayer.inventory.selectedItem);
		OptionsBarState(false);
		FindValidSlot();
		curPlayer.inventory.selectedItem = -1;
		SyncInventoryView();
		audioSource.PlayOneShot(equipItem);
	}
	
	/// <summary>
	/// Opens the screen as a Yes/No prompt for a world item. Null or empty items are ignored. The
	/// item is marked as contended by this client, player actions are blocked and the view is shown
	/// before drawing.
	/// </summary>
	public void EnterPickupMode(Item pickup){
		if(pickup == null || pickup.item.name == Items.DefaultItem){
			return;
		}
		
		inUse = true;
		pickup.SetContention(true, PhotonNetwork.player.ID);
		
		curPlayer.blockPlayerAction = true;
		pickupItem = pickup;
		ingameMenus.SetActive(true);
		// The first redraw runs in the previous mode and refreshes the slot contents; the second,
		// after switching to pickup, only lays the prompt over them, since the pickup branch
		// returns before the slot loop.
		SyncInventoryView();
		mode = InventoryMode.Pickup;
		SyncInventoryView();

        if (yesChoice)
        {
            EventSystem.current.SetSelectedGameObject(yesChoice);
            yesChoice.GetComponent<Button>().interactable = false;
            // For 0.10 seconds Yes holds focus but is not interactable, so a submit press in that
            // window cannot confirm; Update re-enables it.
            yesChoiceTimer = 0.10f;
        }

		audioSource.PlayOneShot(pickupSFX);
	}
	
	/// <summary>
	/// Confirms the pickup: shows a message, updates the objective text on all clients when the
	/// item carries one that differs from the current text, adds the item through the player script
	/// and closes the screen.
	/// </summary>
	void YesChoice(){
		FindCurrentPlayer();
		gameManager.inspectionController.Enable("You picked up the <color=yellow>" + gameManager.NameToName(pickupItem.item.name) + "</color>.", 3.0f);
		if(pickupItem.objectiveOnPickup != null && pickupItem.objectiveOnPickup != string.Empty && gameManager.objectiveText.text != pickupItem.objectiveOnPickup){
			gameManager.photonView.RPC("UpdateObjectiveText", PhotonTargets.All, pickupItem.objectiveOnPickup);
		}
		curPlayerScript.AddItemToInventory(pickupItem);
		// Cleared before ExitButton so the contention is not released on an item that has just
		// been taken.
		pickupItem = null;
		audioSource.PlayOneShot(selectItem);
		ExitButton();
	}
	
	/// <summary>
	/// Declines the pickup: releases this client's claim on the item, clears it and closes the
	/// screen. pickupItem is set whenever pickup mode is active.
	/// </summary>
	public void NoChoice(){
		pickupItem.SetContention(false, PhotonNetwork.player.ID);
		pickupItem = null;
		audioSource.PlayOneShot(selectItem);
		ExitButton();
	}
	
	/// <summary>
	/// Starts combination mode for the selected item. Names outside the list below, such as melee
	/// weapons, AidSpray and GoldHerb, get a message and the fail sound instead. On success the
	/// selected slot keeps focus and the next slot press in SelectSlot performs the combination.
	/// </summary>
	void EnterCombinationMode(){
		if(curPlayer.inventory.selectedItem < 0 || curPlayer.inventory.selectedItem > 7){ //Invalid
			ResetInventory();
			return;
		}

		FindCurrentPlayer();
		InventoryItem currentItem = curPlayer.inventory.items[curPlayer.inventory.selectedItem];
		// Each of these twenty names appears in at least one pairing in IsValidCombination.
		if(
		currentItem.name != Items.Handgun && 
		currentItem.name != Items.Pistol && 
		currentItem.name != Items.PistolB && 
		currentItem.name != Items.PistolC && 
		currentItem.name != Items.HandgunMagazine && 
		currentItem.name != Items.GreenHerb && 
		currentItem.name != Items.RedHerb && 
		currentItem.name != Items.PurpleHerb && 
		currentItem.name != Items.Shotgun && 
		currentItem.name != Items.ShotgunB && 
		currentItem.name != Items.ShotgunShells && 
		currentItem.name != Items.GrenadeAmmo && 
		currentItem.name != Items.Magnum && 
		currentItem.name != Items.MagnumRounds && 
		currentItem.name != Items.AssaultRifle && 
		currentItem.name != Items.AssaultRifleB && 
		currentItem.name != Items.GrenadeLauncherA && 
		currentItem.name != Items.GrenadeLauncherB && 
		currentItem.name != Items.AssaultRifleRounds && 
		currentItem.name != Items.BlueHerb){ //Invalid
			ResetInventory();
			gameManager.inspectionController.Enable("<color=yellow>" + gameManager.NameToName(currentItem.name) + "</color> cannot be combined with anything.", 3.0f);
			return;
		}
		
		// Setting the mode before the redraw makes SyncInventoryView colour the other slots by
		// whether they combine with this one.
		mode = InventoryMode.Combination;
		audioSource.PlayOneShot(gameManager.clickSFX);
		if(curPlayer.inventory.selectedItem >= 0 && curPlayer.inventory.selectedItem <= 7){
			SelectInventorySlot(curPlayer.inventory.selectedItem);
		}
		OptionsBarState(false);
		SyncInventoryView();
	}
	
	/// <summary>
	/// Performs a combination chosen in SelectSlot. IsValidCombination orders the pair; the
	/// primary's category then picks ReloadWeapon, CombineAmmo or CombineHerbs. Any failure resets
	/// with the fail sound but keeps slot focus; success plays the combine sound.
	/// </summary>
	void CombineItems(InventoryItem item1, InventoryItem item2){
		// Mode returns to default first, so every exit path below leaves combination mode.
		mode = InventoryMode.Default;
		InventoryItem primary;
		InventoryItem secondary;
		bool isValid = IsValidCombination(item1, item2, out primary, out secondary);
		if(!isValid){ //Invalid
			ResetInventory(true, true);
			gameManager.inspectionController.Enable("<color=yellow>" + gameManager.NameToName(item1.name) + "</color> and <color=yellow>" + gameManager.NameToName(item2.name) + "</color><BR>cannot be combined.", 3.0f);
			return;
		}

		//	Reload + Weapons	
		if(
		primary.name == Items.Handgun || 
		primary.name == Items.Pistol || 
		primary.name == Items.PistolB || 
		primary.name == Items.PistolC || 
		primary.name == Items.Shotgun || 
		primary.name == Items.ShotgunB || 
		primary.name == Items.Magnum || 
		primary.name == Items.AssaultRifle || 
		primary.name == Items.AssaultRifleB || 
		primary.name == Items.GrenadeLauncherA || 
		primary.name == Items.GrenadeLauncherB){ //Weapon
			// Weapon primaries take rounds from their matching ammo; ReloadWeapon returns false
			// when the weapon is already full.
			bool success = ReloadWeapon(primary, secondary);
			if(!success){ //Invalid
				ResetInventory(true, true);
				return;
			}
		} else if(primary.name == Items.HandgunMagazine || primary.name == Items.ShotgunShells || primary.name == Items.MagnumRounds || primary.name == Items.GrenadeAmmo || primary.name == Items.AssaultRifleRounds){ //Ammo
			bool success = CombineAmmo(primary, secondary);
			if(!success){ //Invalid - error messages already handled
				ResetInventory(true, true);
				return;
			}
		} else if(primary.name == Items.GreenHerb && secondary.name == Items.RedHerb){ //Healing Herb + Green Herb = Purple Salve
			// Quies is refused herb combinations with a message here; the second herb branch below
			// refuses with only the fail sound.
			if(curPlayer.character == Character.QUIES){ //Quies
				ResetInventory(true, true);
				gameManager.inspectionController.Enable("<color=yellow>Quies</color> cannot combine healing items.", 3.0f);
				return;
			}
			bool success = CombineHerbs(primary, secondary);
			if(!success){ //Invalid - error messages already handled
				ResetInventory(true, true);
				return;
			}
		} else if(primary.name == Items.PurpleHerb && secondary.name == Items.BlueHerb){ //Purple Salve + Antidote Herb = Yellow Salve
			if(curPlayer.character == Character.QUIES){ //Quies
				ResetInventory(true, true);
				return;
			} 
			bool success = CombineHerbs(primary, secondary);
			if(!success){ //Invalid - error messages already handled
				ResetInventory(true, true);
				return;
			}
		}
		
		// ResetInventory(false, true) clears the selection and redraws without the fail sound and
		// without moving focus.
		audioSource.PlayOneShot(combineItem);
		ResetInventory(false, true);
	}
	
	//Determines if items can be combined and outputs their primary and secondary.
	bool IsValidCombination(InventoryItem item1, InventoryItem item2, out InventoryItem primary, out InventoryItem secondary){
		// Order-independent check: both names go into a two-element array and Array.IndexOf finds
		// each role, so the base item comes out as primary whichever was pressed first. Example:
		// item1 a HandgunMagazine and item2 a Handgun give allNames [magazine, handgun]; the
		// Handgun test finds index 1 and the magazine index 0, so primary is item2. Nulls or empty
		// items fail at once with both outputs null.
		if(item1 == null || item2 == null || item1.name == Items.DefaultItem || item2.name == Items.DefaultItem){
			primary = null;
			secondary = null;
			return false;
		}
		
		InventoryItem[] allItems = new InventoryItem[]{item1, item2};
		int[] allNames = new int[]{item1.name, item2.name};
		int indexPrimary = 0;
		int indexSecondary = 0;
		
		//Reloadable weapons
		if((indexPrimary = System.Array.IndexOf(allNames, Items.Handgun)) != -1){ //Base
			// Pairs are tested in this fixed order and the first match returns; each weapon
			// accepts only its own ammo name.
			if((indexSecondary = System.Array.IndexOf(allNames, Items.HandgunMagazine)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.Pistol)) != -1){ //Shotgun
			if((indexSecondary = System.Array.IndexOf(allNames, Items.HandgunMagazine)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.PistolB)) != -1){ //Magnum
			if((indexSecondary = System.Array.IndexOf(allNames, Items.HandgunMagazine)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.PistolC)) != -1){ //Double Barrel
			if((indexSecondary = System.Array.IndexOf(allNames, Items.HandgunMagazine)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.Shotgun)) != -1){ //BFG
			if((indexSecondary = System.Array.IndexOf(allNames, Items.ShotgunShells)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.ShotgunB)) != -1){ //BFG Run & Gun
			if((indexSecondary = System.Array.IndexOf(allNames, Items.ShotgunShells)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.GrenadeLauncherA)) != -1){ //MK. II
			if((indexSecondary = System.Array.IndexOf(allNames, Items.GrenadeAmmo)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.GrenadeLauncherB)) != -1){ //Auto MK. II
			if((indexSecondary = System.Array.IndexOf(allNames, Items.GrenadeAmmo)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.Magnum)) != -1){ //Uzi
			if((indexSecondary = System.Array.IndexOf(allNames, Items.MagnumRounds)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.AssaultRifle)) != -1){ //Colt SMG
			if((indexSecondary = System.Array.IndexOf(allNames, Items.AssaultRifleRounds)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.AssaultRifleB)) != -1){ //Winchester M12
			if((indexSecondary = System.Array.IndexOf(allNames, Items.AssaultRifleRounds)) != -1){ //Ammo
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		
		//Healing
		if((indexPrimary = System.Array.IndexOf(allNames, Items.GreenHerb)) != -1){ //Healing Herb
			if((indexSecondary = System.Array.IndexOf(allNames, Items.RedHerb)) != -1){ //Green Herb
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		if((indexPrimary = System.Array.IndexOf(allNames, Items.PurpleHerb)) != -1){ //Purple Salve
			if((indexSecondary = System.Array.IndexOf(allNames, Items.BlueHerb)) != -1){ //Antidote Herb
				primary = allItems[indexPrimary];
				secondary = allItems[indexSecondary];
				return true;
			}
		}
		
		//Special Scenario: Same Ammunition Pack
		if(allNames[0] == allNames[1]){ 
			// Two packs of the same ammo type combine; item1 is primary, so the first pressed pack
			// is topped up from the second.
			if(allNames[0] == Items.HandgunMagazine || allNames[0] == Items.ShotgunShells || allNames[0] == Items.MagnumRounds || allNames[0] == Items.GrenadeAmmo || allNames[0] == Items.AssaultRifleRounds){ //Ammo
				primary = allItems[0];
				secondary = allItems[1];
				return true;
			}
		}
		
		// Any other pair is rejected with both outputs null.
		primary = null;
		secondary = null;
		return false;
	}
	
	/// <summary>
	/// Moves rounds from the ammo pack into the weapon up to its clip limit from the Weapon
	/// constants. Example with a limit of 10: a weapon holding 4 and a pack of 15 move 6, leaving
	/// 10 and 9; a pack of 3 moves all 3, leaving 7 and an emptied slot. Returns false for a full
	/// weapon or an unmatched name.
	/// </summary>
	bool ReloadWeapon(InventoryItem primary, InventoryItem secondary){
		int maxAmmo = 0;
		switch(primary.name){
			case Items.Handgun:{ //Handgun
				maxAmmo = Weapon.HANDGUN_MAX_CLIP;
				break;
			}
			case Items.Pistol:{ //Shotgun
				maxAmmo = Weapon.PISTOL_MAX_CLIP;
				break;
			}
			case Items.PistolB:{ //Magnum
				maxAmmo = Weapon.PISTOLB_MAX_CLIP;
				break;
			}
			case Items.PistolC:{ //Double Barrel
				maxAmmo = Weapon.PISTOLC_MAX_CLIP;
				break;
			}
			case Items.Shotgun:{ //BFG
				maxAmmo = Weapon.SHOTGUN_MAX_CLIP;
				break;
			}
			case Items.ShotgunB:{ //BFG Run & Gun
				maxAmmo = Weapon.SHOTGUNB_MAX_CLIP;
				break;
			}
			case Items.Magnum:{ //Uzi
				maxAmmo = Weapon.MAGNUM_MAX_CLIP;
				break;
			}
			case Items.AssaultRifle:{ //Colt SMG
				maxAmmo = Weapon.AR_MAX_CLIP;
				break;
			}
			case Items.AssaultRifleB:{ //Winchester M12
				maxAmmo = Weapon.ARB_MAX_CLIP;
				break;
			}
			case Items.GrenadeLauncherA:{ //MK. II
				maxAmmo = Weapon.GRA_MAX_CLIP;
				break;
			}
			case Items.GrenadeLauncherB:{ //Auto MK. II
				maxAmmo = Weapon.GRB_MAX_CLIP;
				break;
			}
		}
		// maxAmmo stays 0 when the primary matches no case.
		if(maxAmmo == 0 || maxAmmo == primary.count){
			return false; //Don't reload if weapon is already full or isn't a valid gun
		}
		
		int ammo = maxAmmo - primary.count;
		if(ammo > secondary.count){
			ammo = secondary.count;
		}
		primary.count += ammo;
		secondary.count -= ammo;
		
		int slot1 = -1;
		int slot2 = -1;
		// Finds the array slots of both objects with == so the new counts can be published under
		// their slot keys.
		for(int i = 0; i < curPlayer.inventory.items.Length; i++){
			if(curPlayer.inventory.items[i] == primary){
				slot1 = i;
			} else if(curPlayer.inventory.items[i] == secondary){
				slot2 = i;
			}
			if(slot1 != -1 && slot2 != -1){
				break;
			}
		}

		// An exhausted pack becomes an empty slot locally and in the Photon properties; the next
		// RemoveInventorySpace compacts it away.
		if(secondary.count <= 0){ //Remove ammo pack if count becomes 0
			secondary.name = Items.DefaultItem;
			secondary.count = 0;
			SetPlayerProperty("Slot" + slot2.ToString() + "Name", Items.DefaultItem);
			SetPlayerProperty("Slot" + slot2.ToString() + "Count", 0);
		} else{
			SetPlayerProperty("Slot" + slot2.ToString() + "Count", secondary.count);
		}
		SetPlayerProperty("Slot" + slot1.ToString() + "Count", primary.count);

		audioSource.PlayOneShot(reloadHandgunSFX);

		return true;
	}
	
	/// <summary>
	/// Merges two packs of one ammo type, filling primary up to the limit from
	/// gameManager.GetMaxCombinedAmmo. Example with a limit of 30: packs of 20 and 15 become 30 and
	/// 5; packs of 10 and 5 become 15 and an emptied slot.
	/// </summary>
	bool CombineAmmo(InventoryItem primary, InventoryItem secondary){
		int maxAmmo = gameManager.GetMaxCombinedAmmo(primary.name);
		
		// If either pack is already at or above the limit the merge is refused, so a full pack
		// neither gives nor receives ammo this way.
		if(primary.count >= maxAmmo || secondary.count >= maxAmmo){
			return false; //Don't combine two full packs into an overflow, user error
		}
		if(maxAmmo == 0 || maxAmmo == primary.count){
			return false; //Don't combine if maxAmmo is invalid
		}
		
		int ammo = maxAmmo - primary.count;
		if(ammo > secondary.count){
			ammo = secondary.count;
		}
		primary.count += ammo;
		secondary.count -= ammo;
		
		int slot1 = -1;
		int slot2 = -1;
		for(int i = 0; i < curPlayer.inventory.items.Length; i++){
			if(curPlayer.inventory.items[i] == primary){
				slot1 = i;
			} else if(curPlayer.inventory.items[i] == secondary){
				slot2 = i;
			}
			if(slot1 != -1 && slot2 != -1){
				break;
			}
		}
		
		if(secondary.count <= 0){ //Remove ammo pack if count becomes 0
			secondary.name = Items.DefaultItem;
			secondary.count = 0;
			SetPlayerProperty("Slot" + slot2.ToString() + "Name", Items.DefaultItem);
			SetPlayerProperty("Slot" + slot2.ToString() + "Count", 0);
		} else{
			SetPlayerProperty("Slot" + slot2.ToString() + "Count", secondary.count);
		}
		SetPlayerProperty("Slot" + slot1.ToString() + "Count", primary.count);
		
		audioSource.PlayOneShot(reloadHandgunSFX);

		// Resets without the fail sound and compacts; CombineItems then resets once more, keeping
		// focus.
		ResetInventory(false);
		return true;
	}
	
	/// <summary>
	/// Turns a herb pair into one new item in the primary's slot and empties the secondary's slot:
	/// GreenHerb with RedHerb gives PurpleHerb, PurpleHerb with BlueHerb gives GoldHerb, each with
	/// count 1. Returns false if either object is not in the inventory array.
	/// </summary>
	bool CombineHerbs(InventoryItem primary, InventoryItem secondary){
		int slot1 = -1;
		int slot2 = -1;
		for(int i = 0; i < curPlayer.inventory.items.Length; i++){
			if(curPlayer.inventory.items[i] == primary){
				slot1 = i;
			} else if(curPlayer.inventory.items[i] == secondary){
				slot2 = i;
			}
			if(slot1 != -1 && slot2 != -1){
				break;
			}
		}
		
		if(slot1 == -1 || slot2 == -1){
			return false;
		}
		
		// Both branches rewrite the primary object in place and publish name and count for both
		// slots; a pair matching neither branch still returns true without changes.
		if(primary.name == Items.GreenHerb && secondary.name == Items.RedHerb){ //Healing Herb + Green Herb = Purple Salve
			gameManager.inspectionController.Enable("<color=yellow>" + gameManager.NameToName(primary.name) + "</color> and <color=yellow>" + gameManager.NameToName(secondary.name) + "</color> were<BR>combined into a <color=yellow>Purple Salve</color>.", 3.0f);
			primary.name = Items.PurpleHerb;
			primary.count = 1;
			SetPlayerProperty("Slot" + slot1.ToString() + "Name", Items.PurpleHerb);
			SetPlayerProperty("Slot" + slot1.ToString() + "Count", 1);
			secondary.name = Items.DefaultItem;
			secondary.count = 0;
			SetPlayerProperty("Slot" + slot2.ToString() + "Name", Items.DefaultItem);
			SetPlayerProperty("Slot" + slot2.ToString() + "Count", 0);
		} else if(primary.name == Items.PurpleHerb && secondary.name == Items.BlueHerb){ //Purple Salve + Antidote Herb = Yellow Salve
			gameManager.inspectionController.Enable("<color=yellow>" + gameManager.NameToName(primary.name) + "</color> and <color=yellow>" + gameManager.NameToName(secondary.name) + "</color> were<BR>combined into a <color=yellow>Yellow Salve</color>.", 3.0f);
			primary.name = Items.GoldHerb;
			primary.count = 1;
			SetPlayerProperty("Slot" + slot1.ToString() + "Name", Items.GoldHerb);
			SetPlayerProperty("Slot" + slot1.ToString() + "Count", 1);
			secondary.name = Items.DefaultItem;
			secondary.count = 0;
			SetPlayerProperty("Slot" + slot2.ToString() + "Name", Items.DefaultItem);
			SetPlayerProperty("Slot" + slot2.ToString() + "Count", 0);
		}
		return true;
	}

	/// <summary>
	/// Common ending for actions: disables the options bar, clears the selection and redraws.
	/// isFail adds the fail sound; keepSlot skips FindValidSlot, leaving UI focus where it is,
	/// though SyncInventoryView still compacts.
	/// </summary>
	void ResetInventory(bool isFail = true, bool keepSlot = false){
		OptionsBarState(false);
		if(!keepSlot){
			FindValidSlot();
		}
		curPlayer.inventory.selectedItem = -1;
		SyncInventoryView();
		if(isFail){
			audioSource.PlayOneShot(fail);
		}
	}

	/// <summary>
	/// Packs non-empty items to the front in their original order, moves equippedItem with its item
	/// and publishes every slot. Example: four slots [A, empty, B, empty] with B equipped at 2
	/// become [A, B, empty, empty] with equippedItem 1. Names equal to DefaultItem or -1 count as
	/// empty.
	/// </summary>
	public void RemoveInventorySpace(){
		if(curPlayerScript == null){
			return;
		}
		
		bool emptyFound = false;
		
		bool hasItemAfterEmpty = false;
		for(int i = 0; i < curPlayer.inventory.inventorySize; i++){
			if(curPlayer.inventory.items[i].name == Items.DefaultItem || curPlayer.inventory.items[i].name == -1){
				emptyFound = true;
			} else{
				if(emptyFound){
					hasItemAfterEmpty = true;
				}
			}
		}
		// Without a gap to close, the method returns before rewriting or republishing any slot.
		if(!hasItemAfterEmpty){
			Debug.Log("No valid item found after an empty slot during inventory refresh. Not doing it.");
			return;
		}

		// Freed slots at the end receive name 0 and count 0 from these zero-filled arrays.
		int[] sortNames = new int[curPlayer.inventory.inventorySize];
		for(int i = 0; i < sortNames.Length; i++){
			sortNames[i] = 0;
		}
		int[] sortCounts = new int[curPlayer.inventory.inventorySize];
		for(int i = 0; i < sortCounts.Length; i++){
			sortCounts[i] = 0;
		}
		int index = 0;
		int newEquip = -1;
		// The equipped index follows its item to the new position; if the equipped slot was empty,
		// newEquip stays -1 and equippedItem is left unchanged.
		for(int i = 0; i < curPlayer.inventory.inventorySize; i++){
			if(curPlayer.inventory.items[i].name != Items.DefaultItem && curPlayer.inventory.items[i].name != -1){
				sortNames[index] = curPlayer.inventory.items[i].name;
				sortCounts[index] = curPlayer.inventory.items[i].count;
				if(curPlayer.inventory.equippedItem == i){
					newEquip = index;
				}
				index++;
			}
		}
		// Values are copied into the existing InventoryItem objects, so each index keeps the same
		// object and only its name and count change.
		for(int i = 0; i < curPlayer.inventory.inventorySize; i++){
			curPlayer.inventory.items[i].name = sortNames[i];
			curPlayer.inventory.items[i].count = sortCounts[i];
			if(newEquip == i){
				curPlayer.inventory.equippedItem = newEquip;
			}
			// Each slot is published under its 0-based index, so every compaction sends all slots.
			SetPlayerProperty("Slot" + i.ToString() + "Name", curPlayer.inventory.items[i].name);
			SetPlayerProperty("Slot" + i.ToString() + "Count", curPlayer.inventory.items[i].count);
		}
	}
	
	/// <summary>
	/// Sends one key/value pair as a custom property of the local Photon player, with no expected
	/// values and no web forwarding, so other clients in the room can read the slot contents.
	/// </summary>
	public void SetPlayerProperty<T>(string key, T value){
		ExitGames.Client.Photon.Hashtable toSet = new ExitGames.Client.Photon.Hashtable(){{ key, value }};
		PhotonNetwork.player.SetCustomProperties(toSet, null, false);
	}

	/// <summary>
	/// True for every ranged and melee weapon name; null gives false.
	/// </summary>
	public bool IsWeapon(InventoryItem item){
		if(item == null){
			return false;
		}
		if(item.name == Items.Knife || 
		item.name == Items.Axe || 
		item.name == Items.Pick || 
		item.name == Items.Handgun || 
		item.name == Items.Pistol || 
		item.name == Items.PistolB || 
		item.name == Items.PistolC || 
		item.name == Items.Shotgun || 
		item.name == Items.ShotgunB || 
		item.name == Items.AssaultRifle || 
		item.name == Items.AssaultRifleB || 
		item.name == Items.GrenadeLauncherA || 
		item.name == Items.GrenadeLauncherB || 
		item.name == Items.Magnum){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Knife, Axe and Pick; OptionsBarState uses this to keep Combine disabled for them.
	/// </summary>
	public bool IsMeleeWeapon(InventoryItem item){
		if(item == null){
			return false;
		}
		if(item.name == Items.Knife || 
		item.name == Items.Axe || 
		item.name == Items.Pick){
			return true;
		}
		return false;
	}

	/// <summary>
	/// The five ammo pack names that IsValidCombination pairs with weapons or with each other.
	/// </summary>
	public bool IsAmmo(InventoryItem item){
		if(item == null){
			return false;
		}
		if(item.name == Items.HandgunMagazine || 
		item.name == Items.ShotgunShells || 
		item.name == Items.GrenadeAmmo || 
		item.name == Items.AssaultRifleRounds || 
		item.name == Items.MagnumRounds){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Every healing name, including RedHerb, which is also combine-only.
	/// </summary>
	public bool IsHealing(InventoryItem item){
		if(item == null){
			return false;
		}
		if(item.name == Items.AidSpray || 
		item.name == Items.GreenHerb || 
		item.name == Items.RedHerb || 
		item.name == Items.BlueHerb || 
		item.name == Items.PurpleHerb || 
		item.name == Items.GoldHerb){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Healing items that take part in a herb combination; GoldHerb and AidSpray do not.
	/// </summary>
	public bool IsHealingCombine(InventoryItem item){
		if(item == null){
			return false;
		}
		if(
		item.name == Items.GreenHerb || 
		item.name == Items.RedHerb || 
		item.name == Items.BlueHerb || 
		item.name == Items.PurpleHerb){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only RedHerb; callers test it together with IsHealing so this herb is routed to Combine
	/// instead of Use.
	/// </summary>
	public bool IsCombineOnly(InventoryItem item){
		if(item == null){
			return false;
		}
		if(item.name == Items.RedHerb){
			return true;
		}
		return false;
	}
}
