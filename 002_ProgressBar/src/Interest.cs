using UnityEngine;
				
				public class Interest : MonoBehaviour
				{
    private GameManager gameManager;
					
					// REQUIRED as to what we want the player to see 
    public string interestText; // what's in the box
    public bool onEntry; // do you need to enter into this trigger to see it? []
    public bool viewOnce; // no -> does not get marked viewed []
    public bool victory; // no -> will not end the game {}
    public bool displayOnPlayer; // draw display art
    public Sprite displayOnPlayerUL ;
    public Sprite displayOnPlayerUR ;
    public Sprite displayOnPlayerBL ;
    public Sprite displayOnPlayerBR ;
					
					// OPTIONAL
    public int difficulty = Difficulty.INVALID ; // null -> n/a [DEFAULT = 99]
    public float displayTime = 3f;
    public string displayOnPlayerText = string.Empty;
    public string objectiveOnEntry = string.Empty;
					
					// OPTIONAL PURCHASABLE OPTIONS
    public bool purchasable; // False -> Will be inspectable at a later time
    public int itemToPurchase = -1 ; // Items.x
    public int itemToPurchaseCount = 1 ;
    public int itemToPurchaseCost = 50 ;
    public bool viewed ;
					
					void Awake()
				    {
        if (purchasable)
				        {
            gameManager = FindObjectOfType (typeof(GameManager)) as GameManager;
            BuildPurchaseText () ;
				        }
				    }
					
					
					public void BuildPurchaseText()
				    {
        if (!purchasable)
				        {
            return ;
				        }
						
						// Check if we display the quantity
						var checkDisplayQuantity = ShowCount(itemToPurchase) ;
						var playerText = string.Empty ;
						
						// Build the name of it
						playerText += gameManager.NameToName (itemToPurchase);
						if (checkDisplayQuantity == true)
				        {
            playerText += " (x" + itemToPurchaseCount + ")";
				        }
						
						displayOnPlayerText = playerText ;
						
						// Next set the content that will be appended inside the interest box itself
						// Here, we will also consider the amount if necessary
						var boxText = "<color=yellow>";
						boxText += gameManager.NameToName (itemToPurchase);
						if (checkDisplayQuantity == true)
				        {
            boxText += " (x" + itemToPurchaseCount.ToString() + ")";
				        }
						boxText += "<BR>Price:</color> ";
						boxText += itemToPurchaseCost.ToString ();
						
						interestText = boxText ;
						
						Debug.Log ("Built purchasable text string");
				    }
					
					/// <summary>
					/// Every time this is purchased, we will add (1/10) to the total cost for the next time
					/// </summary>
					public void AddToCost()
				    {
        if (purchasable == false)
				        {
            return ;
				        }
						
						itemToPurchaseCost += itemToPurchaseCost / 10 ;
						BuildPurchaseText () ;
				    }
					
					public void IncreaseCost(int inc)
				    {
        if (purchasable == false)
				        {
            return ;
				        }
						
						itemToPurchaseCost += inc ;
						BuildPurchaseText () ;
				    }
					
					public bool ShowCount (int item)
				    {
        if (item == Items.Handgun // 1
										|| item == Items.Pistol // 28
										|| item == Items.PistolB // 31
										|| item == Items.PistolC // 32
										|| item == Items.Shotgun // 8
										|| item == Items.ShotgunB // 34
										|| item == Items.AssaultRifle // 15
										|| item == Items.AssaultRifleB // 35
										|| item == Items.GrenadeLauncherA // 36
										|| item == Items.GrenadeLauncherB // 37
										|| item == Items.Magnum // 11
										|| item == Items.HandgunMagazine // 2
										|| item == Items.ShotgunShells // 9
										|| item == Items.GrenadeAmmo // 38
										|| item == Items.AssaultRifleRounds // 16
										|| item == Items.MagnumRounds // 12
										)
				        {
            return true ;
				        }
        
						return false ;
				    }
				}
