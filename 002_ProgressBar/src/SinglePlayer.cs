/*
 * Drives the single-player setup screen. Start looks up the panels, labels and buttons by name,
 * hides the pickers, and sets the starting scenario, character and difficulty. Each choice is
 * written as a Photon custom property on the local player through SetPlayerProperty, and the
 * menu-focus logic, the icon strip and StartGame read it back through GetPlayerProperty, so those
 * properties are the shared state. The Open and Close methods toggle panels and move the
 * EventSystem selection, Update sends Escape or Cancel to whichever panel is open, and StartGame
 * turns the stored scenario into a scene name and loads it behind the load screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SinglePlayer : MonoBehaviour
{

    /// <summary>
    /// Set once in Start from the scene's GameManager; it supplies names, descriptions, sprites,
    /// scene loading and the Steam inventory.
    /// </summary>
    GameManager gameManager;
    /// <summary>
    /// Public, but Start reassigns these by name lookup, so any Inspector value is replaced.
    /// </summary>
    public GameObject loadScreen;
    public GameObject loadTextObj;
    /// <summary>
    /// Text on the same object as loadTextObj; StartGame writes the loading message into it.
    /// </summary>
    public Text loadText;

    GameObject backToMain;

    GameObject scenarioBackground, characterBackground, difficultyBackground;
    Text scenarioName, scenarioDescription, characterName, characterDescription, difficultyName, difficultyDescription;

    /// <summary>
    /// consumableChoices is the shared panel shown with each category list; CloseInventoryChoices
    /// hides all four together.
    /// </summary>
    GameObject consumableChoices, consumableWeapon, consumableAmmo, consumableHealing;
    GameObject weaponChoice, ammoChoice, healingChoice;
    /// <summary>
    /// The None buttons receive focus when their category list opens.
    /// </summary>
    GameObject noneWeapon, noneAmmo, noneHealing, exitWeapon, exitAmmo, exitHealing;

    /// <summary>
    /// Count labels, each the first Text found under the matching item button; UpdateFromInventory
    /// writes "xN" into them.
    /// </summary>
    Text handgun, handgunB, handgunC, handgunD, magnum, shotgunA, shotgunB, assaultRifleA, assaultRifleB, knife, axe, pick;
    Text handgunBullets, shotgunShells, assaultRifleRounds, magnumRounds, grenadeRounds;
    Text grenadeLauncherA, grenadeLauncherB;
    Text greenSalve, redSalve, blueSalve, purpleSalve, goldSalve, firstAidSpray;

    /// <summary>
    /// The four icon slots that UpdateInventoryIcons fills from left to right.
    /// </summary>
    Image item1, item2, item3, item4;

    // Use this for initialization
    void Start()
    {
        // Resolved first because the Initiate calls further down use it for names and
        // descriptions.
        gameManager = FindObjectOfType<GameManager>();

        backToMain = GameObject.Find("Back to Main");

        // GameObject.Find returns only active objects, so the overlay is looked up before
        // SetActive(false) hides it.
        loadScreen = GameObject.Find("Load Screen");
        loadTextObj = GameObject.Find("Load Text");
        loadText = GameObject.Find("Load Text").GetComponent<Text>();

        loadScreen.SetActive(false);
        loadTextObj.SetActive(false);

        scenarioBackground = GameObject.Find("Scenario Background");
        scenarioName = GameObject.Find("Scenario Name").GetComponent<Text>();
        // Rich text lets the yellow color tags written by the Initiate methods render rather than
        // appear as literal text.
        scenarioName.supportRichText = true;
        scenarioDescription = GameObject.Find("Scenario Description").GetComponent<Text>();
        scenarioDescription.supportRichText = true;

        difficultyBackground = GameObject.Find("Difficulty Background");
        difficultyName = GameObject.Find("Difficulty Name").GetComponent<Text>();
        difficultyName.supportRichText = true;
        difficultyDescription = GameObject.Find("Difficulty Description").GetComponent<Text>();
        difficultyDescription.supportRichText = true;

        // Placed after the scenario labels are found, since it writes into scenarioName and
        // scenarioDescription; it stores TUTORIAL and its level names as the starting state.
        InitiateScenarioChange(Scenario.TUTORIAL);

        characterBackground = GameObject.Find("Character Background");
        characterName = GameObject.Find("Character Name").GetComponent<Text>();
        characterName.supportRichText = true;
        characterDescription = GameObject.Find("Character Description").GetComponent<Text>();
        characterDescription.supportRichText = true;

        // Buttons that open each picker; the Close methods return focus to them.
        scenarioChoice = GameObject.Find("Scenario Choice");
        difficultyChoice = GameObject.Find("Difficulty Choice");
        characterChoice = GameObject.Find("Character Choice");

        // Picker entries are found here, before the SetActive(false) calls below hide their panels
        // and make them unfindable by name.
        tutorial = GameObject.Find("Tutorial");
        outbreak = GameObject.Find("Outbreak");
        chasmal = GameObject.Find("Chasmal");
        miasma = GameObject.Find("Miasma");
        enkindle = GameObject.Find("Enkindle");
        lab = GameObject.Find("Lab");
        sunken = GameObject.Find("Sunken");
        lyceum = GameObject.Find("Lyceum");
        torrid = GameObject.Find("Torrid");

        normal = GameObject.Find("Normal");
        hard = GameObject.Find("Hard");
        biohazard = GameObject.Find("Biohazard");
        mason = GameObject.Find("Mason");
        alendra = GameObject.Find("Alendra");
        ethan = GameObject.Find("Ethan");
        quies = GameObject.Find("Quies");

        scenarioChoices = GameObject.Find("Scenario Choices");
        difficultyChoices = GameObject.Find("Difficulty Choices");
        characterChoices = GameObject.Find("Character Choices");

        // Hidden only after every lookup inside them is done; the Open methods show them again.
        scenarioChoices.SetActive(false);
        difficultyChoices.SetActive(false);
        characterChoices.SetActive(false);

        consumableChoices = GameObject.Find("Consumable Choices");
        consumableWeapon = GameObject.Find("Consumable Weapon");
        consumableAmmo = GameObject.Find("Consumable Ammo");
        consumableHealing = GameObject.Find("Consumable Healing");

        weaponChoice = GameObject.Find("WeaponChoice");
        ammoChoice = GameObject.Find("AmmoChoice");
        healingChoice = GameObject.Find("HealingChoice");

        noneWeapon = GameObject.Find("None Weapon");
        noneAmmo = GameObject.Find("None Ammo");
        noneHealing = GameObject.Find("None Healing");
        exitWeapon = GameObject.Find("Exit Weapon");
        exitAmmo = GameObject.Find("Exit Ammo");
        exitHealing = GameObject.Find("Exit Healing");

        // These lookups run before the consumable panels are hidden at the end of this block, for
        // the same reason as the picker entries.
        handgun = GameObject.Find("Handgun").GetComponentInChildren<Text>();
        handgunB = GameObject.Find("Handgun B").GetComponentInChildren<Text>();
        handgunC = GameObject.Find("Handgun C").GetComponentInChildren<Text>();
        handgunD = GameObject.Find("Handgun D").GetComponentInChildren<Text>();
        magnum = GameObject.Find("Magnum").GetComponentInChildren<Text>();
        shotgunA = GameObject.Find("Shotgun A").GetComponentInChildren<Text>();
        shotgunB = GameObject.Find("Shotgun B").GetComponentInChildren<Text>();
        assaultRifleA = GameObject.Find("Assault Rifle A").GetComponentInChildren<Text>();
        assaultRifleB = GameObject.Find("Assault Rifle B").GetComponentInChildren<Text>();
        knife = GameObject.Find("Knife").GetComponentInChildren<Text>();
        axe = GameObject.Find("Axe").GetComponentInChildren<Text>();
        pick = GameObject.Find("Pick").GetComponentInChildren<Text>();

        handgunBullets = GameObject.Find("Handgun Bullets").GetComponentInChildren<Text>();
        shotgunShells = GameObject.Find("Shotgun Shells").GetComponentInChildren<Text>();

        grenadeLauncherA = GameObject.Find("Grenade Launcher A").GetComponentInChildren<Text>();
        grenadeLauncherB = GameObject.Find("Grenade Launcher B").GetComponentInChildren<Text>();
        grenadeRounds = GameObject.Find("Grenade Rounds").GetComponentInChildren<Text>();

        assaultRifleRounds = GameObject.Find("Assault Rifle Rounds").GetComponentInChildren<Text>();
        magnumRounds = GameObject.Find("Magnum Rounds").GetComponentInChildren<Text>();

        greenSalve = GameObject.Find("Green Salve").GetComponentInChildren<Text>();
        redSalve = GameObject.Find("Red Salve").GetComponentInChildren<Text>();
        blueSalve = GameObject.Find("Blue Salve").GetComponentInChildren<Text>();
        purpleSalve = GameObject.Find("Purple Salve").GetComponentInChildren<Text>();
        goldSalve = GameObject.Find("Gold Salve").GetComponentInChildren<Text>();
        firstAidSpray = GameObject.Find("First Aid Spray").GetComponentInChildren<Text>();

        // The images must exist before InitiateCharacterChange below, which redraws them through
        // UpdateInventoryIcons.
        item1 = GameObject.Find("Item1Image").GetComponent<Image>();
        item2 = GameObject.Find("Item2Image").GetComponent<Image>();
        item3 = GameObject.Find("Item3Image").GetComponent<Image>();
        item4 = GameObject.Find("Item4Image").GetComponent<Image>();

        consumableChoices.SetActive(false);
        consumableWeapon.SetActive(false);
        consumableAmmo.SetActive(false);
        consumableHealing.SetActive(false);

        // The saved default character is stored as an int under this key; when the key is absent,
        // MASON is used.
        if (PlayerPrefs.HasKey("defaultCharacter.txt"))
        {
            InitiateCharacterChange(PlayerPrefs.GetInt("defaultCharacter.txt"));
        }
        else
        {
            InitiateCharacterChange(Character.MASON);
        }
        // Difficulty always starts at NORMAL on this screen, while the character comes from the
        // saved default.
        InitiateDifficultyChange(Difficulty.NORMAL);
	
        // The Steam inventory is called only when the Steam API reports it is initialized.
        if(SteamManager.Initialized)
        {
            gameManager.GetSteamInventory().CheckAndAwardItem(0);

        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape and Cancel act as one back action that closes only the first open panel in this
        // order, so each press backs out one level.
        if (gameManager.rwPlayer.GetButtonDown("Escape") || gameManager.rwPlayer.GetButtonDown("Cancel"))
        {
            // A press while gameManager reports an open dropdown is ignored here.
            if (gameManager.AreDropdownsOpen()) return;

            if (scenarioChoices.GetActive())
            {
                CloseScenarioMenu();
                return;
            }
            else if (difficultyChoices.GetActive())
            {
                CloseDifficultyMenu();
                return;
            }
            else if (characterChoices.GetActive())
            {
                CloseCharacterMenu();
                return;
            }
            else if (consumableWeapon.GetActive())
            {
                CloseInventorySelectWeapon();
                return;
            }
            else if (consumableAmmo.GetActive())
            {
                CloseInventorySelectAmmo();
                return;
            }
            else if (consumableHealing.GetActive())
            {
                CloseInventorySelectHealing();
                return;
            }
            else if (loadScreen.GetActive())
            {
                return;
            }
            else
            {
                // With no panel open, back returns to the main menu.
                gameManager.PlayClickSound();
                gameManager.LoadLevel("MainMenu");
            }
        }
    }

    public void StartGame()
    {
        // Maps the stored scenario id to its scene name; for example, Scenario.LAB gives scnFile
        // "Lab". An id that matches no branch leaves scnFile as string.Empty, which is then passed
        // to LoadLevel.
        int scn = GetPlayerProperty<int>("scn");
        string scnFile = string.Empty;
        string tileFile = string.Empty;

        if (scn == Scenario.TUTORIAL)
        {
            scnFile = "Tutorial";
            tileFile = "tutorial";
        }
        else if (scn == Scenario.OUTBREAK)
        {
            scnFile = "Outbreak";
            tileFile = "outbreak";
        }
        else if (scn == Scenario.CHASMAL)
        {
            scnFile = "Chasmal";
            tileFile = "chasmal";
        }
        else if (scn == Scenario.MIASMA)
        {
            scnFile = "Miasma";
            tileFile = "miasma";
        }
        else if (scn == Scenario.ENKINDLE)
        {
            scnFile = "Enkindle";
            tileFile = "enkindle";
        }
        else if (scn == Scenario.LAB)
        {
            scnFile = "Lab";
            tileFile = "enkindle";
        }
        else if (scn == Scenario.LYCEUM)
        {
            scnFile = "Lyceum";
            tileFile = "miasma";
        }
        else if (scn == Scenario.SUNKEN)
        {
            scnFile = "Sunken";
            tileFile = "chasmal";
        }
        else if (scn == Scenario.TORRID)
        {
            scnFile = "Torrid";
            tileFile = "chasmal";
        }

        // Builds a two-line rich-text message with the scenario and difficulty names in yellow,
        // read from the stored properties.
        loadText.text = "Loading <color=yellow>" + gameManager.ScenarioName(GetPlayerProperty<int>("scn")) + "</color>\non <color=yellow>" + gameManager.DifficultyName(GetPlayerProperty<int>("dif")) + "</color>";
        // The overlay is shown before LoadLevel so it covers the load, and while it is active,
        // Update ignores back presses.
        loadScreen.SetActive(true);
        loadTextObj.SetActive(true);
        gameManager.LoadLevel(scnFile);
    }
    
    /// <summary>
    /// Updates the character labels, stores the id, then redraws the icons because the first slot
    /// depends on the character.
    /// </summary>
    public void InitiateCharacterChange(int change)
    {
        Debug.Log("SinglePlayer : InitiateCharacterChange() - Changed character to: " + change);
        characterName.text = "<color=yellow>Character:</color> " + gameManager.CharacterName(change);
        characterDescription.text = gameManager.CharacterDescription(change);
        // Must be stored before UpdateInventoryIcons, which reads "chr" back to choose the
        // starting-item sprite.
        SetPlayerProperty("chr", change);
        UpdateInventoryIcons();
    }

    /// <summary>
    /// Updates the scenario labels and stores the scenario id together with the level names that
    /// gameManager derives from it.
    /// </summary>
    public void InitiateScenarioChange(int change)
    {
        Debug.Log("SinglePlayer : InitiateScenarioChange() - Changed scenario to: " + change);
        scenarioName.text = "<color=yellow>Scenario:</color> " + gameManager.ScenarioName(change);
        scenarioDescription.text = gameManager.ScenarioDescription(change);
        int scn = change;
        SetPlayerProperty("scn", scn);

        string levelFile = string.Empty;
        string tileLevelFile = string.Empty;

        // gameManager fills both names through out parameters; both are saved as player properties
        // alongside "scn".
        gameManager.GetLevelAndTileLevel(scn, out levelFile, out tileLevelFile);

        SetPlayerProperty("Level", levelFile);
        SetPlayerProperty("TileLevel", tileLevelFile);
    }

    public void InitiateDifficultyChange(int change)
    {
        Debug.Log("SinglePlayer : InitiateDifficultyChange() - Changed difficulty to: " + change);
        // Stored first; the labels below only display the name and description for the same id.
        SetPlayerProperty("dif", change);
        difficultyName.text = "<color=yellow>Difficulty:</color> " + gameManager.DifficultyName(change);
        difficultyDescription.text = gameManager.DifficultyDescription(change);
    }

    GameObject scenarioChoice, difficultyChoice, characterChoice;
    GameObject scenarioChoices, difficultyChoices, characterChoices;
    GameObject tutorial, outbreak, chasmal, miasma, enkindle, lab, sunken, lyceum, torrid, normal, hard, biohazard, mason, alendra, ethan, quies;
    
    public void OpenScenarioMenu()
    {
        scenarioChoices.SetActive(true);
        // Focus starts on the button for the stored scenario, so keyboard or gamepad navigation
        // begins there; TUTORIAL and any id not listed fall to the final branch.
        if (GetPlayerProperty<int>("scn") == Scenario.OUTBREAK) // Outbreak
        {
            // The check uses Unity's object truthiness, so a button that was never found or has
            // been destroyed is skipped rather than selected.
            if (outbreak)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(outbreak);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.CHASMAL) // Chasmal
        {
            if (chasmal)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(chasmal);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.MIASMA) // Miasma
        {
            if (miasma)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(miasma);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.ENKINDLE) // Enkindle
        {
            if (enkindle)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(enkindle);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.LAB) // Lab
        {
            if (lab)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lab);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.LYCEUM) // Lyceum
        {
            if (lyceum)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lyceum);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.SUNKEN) // Sunken
        {
            if (sunken)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(sunken);
        }
        else if (GetPlayerProperty<int>("scn") == Scenario.TORRID) // Torrid
        {
            if (torrid)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(torrid);
        }
        else
        {
            if (tutorial)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(tutorial);
        }
    }


    /// <summary>
    /// Hides the list and returns focus to the Scenario Choice button, so navigation continues from
    /// where the menu was opened.
    /// </summary>
    public void CloseScenarioMenu()
    {
        Debug.Log("Closing Scenario Menu");
        scenarioChoices.SetActive(false);
        if (scenarioChoice)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(scenarioChoice);
    }

    public void OpenDifficultyMenu()
    {
        difficultyChoices.SetActive(true);
        // Only HARD and BIOHAZARD have their own branches; NORMAL, an unset value (read as 0) and
        // any other id focus the Normal button.
        if (GetPlayerProperty<int>("dif") == Difficulty.HARD)
        {
            if (hard)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(hard);
        }
        else if (GetPlayerProperty<int>("dif") == Difficulty.BIOHAZARD)
        {
            if (biohazard)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(biohazard);
        }
        else
        {
            if (normal)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(normal);
        }
    }

    /// <summary>
    /// Hides the list and returns focus to the Difficulty Choice button.
    /// </summary>
    public void CloseDifficultyMenu()
    {
        Debug.Log("Closing Difficulty Menu");
        difficultyChoices.SetActive(false);
        if (difficultyChoice)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(difficultyChoice);
    }

    public void OpenCharacterMenu()
    {
        characterChoices.SetActive(true);
        // ALENDRA, ETHAN and QUIES have their own branches; MASON and any other id focus the Mason
        // button.
        if (GetPlayerProperty<int>("chr") == Character.ALENDRA) // Alendra
        {
            if (alendra)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(alendra);
        }
        else if (GetPlayerProperty<int>("chr") == Character.ETHAN) // Ethan
        {
            if (ethan)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ethan);
        }
        else if (GetPlayerProperty<int>("chr") == Character.QUIES)
        {
            if (quies)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(quies);
        }
        else
        {
            if (mason)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(mason);
        }
    }

    /// <summary>
    /// Hides the list and returns focus to the Character Choice button.
    /// </summary>
    public void CloseCharacterMenu()
    {
        Debug.Log("Closing Character Menu");
        characterChoices.SetActive(false);
        if (characterChoice)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(characterChoice);
    }

    public void SetEquipWeapon(string name)
    {
        // "None" is always accepted; any other name is accepted only if the Steam inventory
        // reports owning the id that NameToSteamID returns for it. A rejected name leaves "ew"
        // unchanged, and the picker closes in both cases.
        if (name == "None" || gameManager.GetSteamInventory().DoesPlayerHaveItem(gameManager.NameToSteamID(name)))
        {
            SetPlayerProperty("ew", name);
            UpdateInventoryIcons();
        }
        CloseInventorySelectWeapon();
    }
    /// <summary>
    /// Same acceptance rule as SetEquipWeapon, stored under "ea".
    /// </summary>
    public void SetEquipAmmo(string name)
    {
        if (name == "None" || gameManager.GetSteamInventory().DoesPlayerHaveItem(gameManager.NameToSteamID(name)))
        {
            SetPlayerProperty("ea", name);
            UpdateInventoryIcons();
        }
        CloseInventorySelectAmmo();
    }
    /// <summary>
    /// Same acceptance rule as SetEquipWeapon, stored under "eh".
    /// </summary>
    public void SetEquipHealing(string name)
    {
        if (name == "None" || gameManager.GetSteamInventory().DoesPlayerHaveItem(gameManager.NameToSteamID(name)))
        {
            SetPlayerProperty("eh", name);
            UpdateInventoryIcons();
        }
        CloseInventorySelectHealing();
    }

    public void OpenWeaponChoice()
    {
        // Shows the shared panel with the weapon list and puts focus on its None entry.
        consumableChoices.SetActive(true);
        consumableWeapon.SetActive(true);
        if (noneWeapon)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(noneWeapon);
    }
    public void OpenAmmoChoice()
    {
        consumableChoices.SetActive(true);
        consumableAmmo.SetActive(true);
        if (noneAmmo)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(noneAmmo);
    }
    public void OpenHealingChoice()
    {
        consumableChoices.SetActive(true);
        consumableHealing.SetActive(true);
        if (noneHealing)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(noneHealing);

    }

    /// <summary>
    /// Hides every consumable panel, not only the weapon list, then returns focus to the Weapon
    /// Choice button.
    /// </summary>
    public void CloseInventorySelectWeapon()
    {
        CloseInventoryChoices();
        if (weaponChoice)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(weaponChoice);
    }
    public void CloseInventorySelectAmmo()
    {
        CloseInventoryChoices();
        if (ammoChoice)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ammoChoice);
    }
    public void CloseInventorySelectHealing()
    {
        CloseInventoryChoices();
        if (healingChoice)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(healingChoice);
    }


    /// <summary>
    /// Hides all four panels whichever one is open, so any close path leaves the picker fully
    /// closed.
    /// </summary>
    public void CloseInventoryChoices()
    {
        consumableChoices.SetActive(false);
        consumableWeapon.SetActive(false);
        consumableAmmo.SetActive(false);
        consumableHealing.SetActive(false);
    }

    /// <summary>
    /// Tallies how many inventory entries share each item definition and writes each tally into the
    /// matching count label; for entries with definitions 100, 100 and 300, handgun shows "x2" and
    /// firstAidSpray shows "x1".
    /// </summary>
    public void UpdateFromInventory()
    {
        
        Debug.Log("Inside UpdateFromInventory");
        //update item counts
        List<int> ItemsList = new List<int>();
        // ItemsList keeps each definition once, in first-seen order, and this dictionary holds its
        // tally; the loop below walks ItemsList and looks each tally up here.
        Dictionary<int, int> ItemsListCounts = new Dictionary<int, int>();

        // Each inventory entry adds one to its definition's tally; GetInventory() is called again
        // on every pass.
        for (int i = 0; i < gameManager.GetSteamInventory().GetInventory().Count; i++ )
        {
            int newItem = gameManager.GetSteamInventory().GetInventory()[i].item.m_iDefinition.m_SteamItemDef;
            if (!ItemsList.Contains(newItem))
                ItemsList.Add(newItem);
            if(!ItemsListCounts.ContainsKey(newItem))
            {
                ItemsListCounts.Add(newItem, 1);
            }
            else
            {
                ItemsListCounts[newItem]++;
            }
        }
        Debug.Log("ItemList Count: " + ItemsList.Count);
        foreach (int x in ItemsList)
        {
            // For example, a tally of 3 produces "<color=yellow>x3</color>".
            string text = "<color=yellow>x" + ItemsListCounts[x].ToString() + "</color>";
            Text slot = null;
            
            // Each definition id picks the label of its item, with 105 going to shotgunB and 106
            // to shotgunA; any id not listed leaves slot null and is skipped.
            switch(x)
            {
                case 100:
                    slot = handgun;
                    break;
                case 101:
                    slot = handgunB;
                    break;
                case 102:
                    slot = handgunC;
                    break;
                case 103:
                    slot = handgunD;
                    break;
                case 104:
                    slot = magnum;
                    break;
                case 105:
                    slot = shotgunB;
                    break;
                case 106:
                    slot = shotgunA;
                    break;
                case 107:
                    slot = assaultRifleA;
                    break;
                case 108:
                    slot = assaultRifleB;
                    break;
                case 109:
                    slot = knife;
                    break;
                case 110:
                    slot = axe;
                    break;
                case 111:
                    slot = pick;
                    break;
                case 112:
                    slot = grenadeLauncherA;
                    break;
                case 113:
                    slot = grenadeLauncherB;
                    break;
                case 200:
                    slot = handgunBullets;
                    break;
                case 201:
                    slot = shotgunShells;
                    break;
                case 202:
                    slot = assaultRifleRounds;
                    break;
                case 203:
                    slot = magnumRounds;
                    break;
                case 204:
                    slot = grenadeRounds;
                    break;
                case 300:
                    slot = firstAidSpray;
                    break;
                case 301:
                    slot = greenSalve;
                    break;
                case 302:
                    slot = redSalve;
                    break;
                case 303:
                    slot = blueSalve;
                    break;
                case 304:
                    slot = purpleSalve;
                    break;
                case 305:
                    slot = goldSalve;
                    break;
                default:
                    break;
            }
            // Labels for items absent from the inventory are not cleared, so they keep any earlier
            // text.
            if (slot != null)
                SetInvText(slot, text);
        }
        // Refreshed at the end so the icons match the current equip properties.
        UpdateInventoryIcons();
    }
    public void SetInvText(Text slot, string text)
    {
        slot.text = text;
    }

    /// <summary>
    /// Rebuilds the slots from scratch, filling left to right with the character's starting item
    /// and then the equipped weapon, ammo and healing item; activeItems is the next free slot.
    /// There are at most four fills, so index 3 is the highest reached. For example, ALENDRA with
    /// "ew" set and "ea" and "eh" set to "None" gives knife, weapon sprite, then two transparent
    /// slots.
    /// </summary>
    public void UpdateInventoryIcons()
    {
        Image[] images = new Image[] { item1, item2, item3, item4 };

        int activeItems = 0;

        // Clearing first stops slots from an earlier, longer selection from keeping old sprites.
        for (int i = 0; i < images.Length; i++)
        {
            images[i].sprite = gameManager.transparentSprite;
        }

        // An unlisted character id adds no icon, so the equipped items then start at slot 0.
        if (GetPlayerProperty<int>("chr") == Character.MASON) //mason
        {
            images[activeItems].sprite = gameManager.pistolSprite;
            activeItems++;
        }
        else if (GetPlayerProperty<int>("chr") == Character.ALENDRA) //alendra
        {
            images[activeItems].sprite = gameManager.knifeSprite;
            activeItems++;
        }
        else if (GetPlayerProperty<int>("chr") == Character.ETHAN) //ethan
        {
            images[activeItems].sprite = gameManager.greenHerbSprite;
            activeItems++;
        }
        else if (GetPlayerProperty<int>("chr") == Character.QUIES)
        {
            images[activeItems].sprite = gameManager.axeSprite;
            activeItems++;
        }

        // An unset key reads as null and "None" means nothing is equipped; both skip the slot
        // without using it up.
        if (GetPlayerProperty<string>("ew") != null && GetPlayerProperty<string>("ew") != "None")
        {
            images[activeItems].sprite = gameManager.NameToInvSprite(GetPlayerProperty<string>("ew"));
            activeItems++;
        }
        if (GetPlayerProperty<string>("ea") != null && GetPlayerProperty<string>("ea") != "None")
        {
            images[activeItems].sprite = gameManager.NameToInvSprite(GetPlayerProperty<string>("ea"));
            activeItems++;
        }
        if (GetPlayerProperty<string>("eh") != null && GetPlayerProperty<string>("eh") != "None")
        {
            images[activeItems].sprite = gameManager.NameToInvSprite(GetPlayerProperty<string>("eh"));

            activeItems++;
        }
    }

    public Sprite GetInvSprite(string name)
    {

        // Returns gameManager.transparentSprite for any name; the argument is not read.
        return gameManager.transparentSprite;
        
    }


    /* Some helper functions */
    public void SetPlayerProperty<T>(string key, T value)
    {
        // Sends a one-entry Photon Hashtable for the local player, so each call updates only that
        // key.
        ExitGames.Client.Photon.Hashtable playerProperty;
        playerProperty = new ExitGames.Client.Photon.Hashtable() { { key, value } };
        PhotonNetwork.player.SetCustomProperties(playerProperty);
    }

    public T GetPlayerProperty<T>(string key)
    {
        // A missing key yields default(T), which is 0 for int and null for string; callers rely on
        // that null for the equip checks.
        if (!PhotonNetwork.player.customProperties.ContainsKey(key))
            return default(T);
        // The cast unboxes, so T must match the stored type exactly; "scn" stored as int must be
        // read as int.
        return (T)PhotonNetwork.player.customProperties[key];
    }
}
