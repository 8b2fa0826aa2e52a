using UnityEngine;
using System;
using UnityEngine.UI ;
				
public class InspectionController : MonoBehaviour
				{
    // local reference to the gameManager
    private GameManager gameManager;
					
					// references to current Player + child GameObjects
    public Player curPlayer;
    private GameObject hint;
    private GameObject hintBackground;
					
					
					// REFERENCES TO INSPECTION VIEW + CONTENTS
    private GameObject inspectionView;
    private Image inspectionViewImage;
    private Text inspectionText;
					
					
					// REFERENCES TO OBJECTS IN CURRENT PLAYER
    private SpriteRenderer hintSpriteBackground;
    private SpriteRenderer hintSpriteUL; // UL = Upper Left (m)
    private SpriteRenderer hintSpriteUR; // UR = Upper Right (p)
    private SpriteRenderer hintSpriteBL; // BL = Bottom Left (q)
    private SpriteRenderer hintSpriteBR; // BR = bottom right (d)
    private TextMesh hintText;
					
					// int to describe the types of fading
					// fadeState = 0: fade in
					// fadeState = 1: maintain
					// fadeState = 2: fade out
    private int fadeState ;
    private float spriteAlpha ;
					
					// stores the non-rich-text case
    private string textNonRich = string.Empty;
    private string textRich = string.Empty ; // eventually used for rich-texting
					
					// the amount of seconds to time out until auto shutoff
					// anything <= 0 will stay forever
    public float timeOut ;
					
					public bool inUse = false ;
					
					void Awake()
				    {
        gameManager = FindObjectOfType (typeof(GameManager)) as GameManager ;
        gameManager.inspectionController = this ;
						
						// set references to our controllers/animationControllers
						inspectionView = GameObject.Find ("InspectionView") ;
        
        inspectionViewImage = inspectionView.GetComponent<Image> () ; // get child image
        inspectionText = GameObject.Find ("InspectionText").GetComponent<Text> () ; // get child text
						
						//We need rich text to toggle on for inspectionText
						inspectionText.supportRichText = true ;
						
						// By default, turn all this off
						inspectionView.SetActive(false) ;
						
				    } // end Awake ()
					
					public void SetPlayerObjects()
				    {
        if (curPlayer == null)
				        {
            return ;
				        }
						
						// Load it 
        hint = curPlayer.transform.Find ("Hint").gameObject ;
        if (hint == null)
				        {
            return ;
				        }
						
						// Get back all the sprites and text, seeing as this
						// beavis may not have existed until now
						hintBackground = hint.transform.Find ("HintSpriteBackground").gameObject ;
        
        hintSpriteBackground = hintBackground.GetComponent<SpriteRenderer>() ;
        hintSpriteUL = hint.transform.Find ("HintSpriteUL").GetComponent<SpriteRenderer>() ;
        hintSpriteUR = hint.transform.Find ("HintSpriteUR").GetComponent<SpriteRenderer>() ;
        hintSpriteBL = hint.transform.Find ("HintSpriteBL").GetComponent<SpriteRenderer>() ;
        hintSpriteBR = hint.transform.Find ("HintSpriteBR").GetComponent<SpriteRenderer>() ;
        
        hintText = hint.transform.Find ("HintText").GetComponent<TextMesh>() ; // get child sprite
						
						// Set all components to transparent
						SetAlphaOnContent (0f) ;
						
						// Turn hint off by default
						hint.SetActive(false);
				    } // end SetPlayerObjects
					
					void Update()
				    {
						
						// if the view or the player's hint is active (it will be, by default) then fade stuff in
        if (inspectionView.activeSelf == false && (hint == null || hint.activeSelf == false))
				        {
            return ;
				        }
						
						// fade in the sprites
        if (fadeState == 0)
				        {
            spriteAlpha += Time.deltaTime ;
            SetAlphaOnContent (spriteAlpha);
            
            if (spriteAlpha >= 0.99f)
				            {
                spriteAlpha = 0.99f ;
                fadeState = 1 ;
                
                // Finally, set the rich text after animation for the purchase UI
                inspectionText.text = textRich ;
				            }
				        }
						
						// fade out the sprites
        else if (fadeState == 2)
				        {
            spriteAlpha -= Time.deltaTime ;
            SetAlphaOnContent (spriteAlpha);
            
            if (spriteAlpha <= 0.01f)
				            {
                spriteAlpha = 0f ;
                
                if (hint)
				                {
                    hint.SetActive(false);
				                }
                
                if (inspectionView)
				                {
                    inspectionView.SetActive(false);
				                }
				            }
				        }
						
						// if we are not -1f
        if (timeOut > 0f)
				        {
            timeOut -= Time.deltaTime ;
            
            if (timeOut <= 0)
				            {
                Exit ();
				            }
				        }
						
				    } // end Update ()
					
					
					public void SetAlphaOnContent(float alpha)
				    {
						// Set Image alpha
        if (inspectionViewImage != null && alpha < 0.8f)
				        {
            inspectionViewImage.color = new Color(inspectionViewImage.color.r, inspectionViewImage.color.g, inspectionViewImage.color.b, alpha);
				        }
						
						// Set Text alpha
        if (inspectionText != null)
				        {
            inspectionText.color = new Color(inspectionText.color.r, inspectionText.color.g, inspectionText.color.b, alpha);
				        }
						
						// Set the hint sprites and text alpha
						if (hintSpriteBackground != null && alpha < 0.55f)
				        {
            hintSpriteBackground.color = new Color(hintSpriteBackground.color.r, hintSpriteBackground.color.g, hintSpriteBackground.color.b, alpha);
				        }
						
        if (hintSpriteUL != null)
				        {
            hintSpriteUL.color = new Color(hintSpriteUL.color.r, hintSpriteUL.color.g, hintSpriteUL.color.b, alpha);
				        }
						
        if (hintSpriteUR != null)
				        {
            hintSpriteUR.color = new Color(hintSpriteUR.color.r, hintSpriteUR.color.g, hintSpriteUR.color.b, alpha);
				        }
						
        if (hintSpriteBL != null)
				        {
            hintSpriteBL.color = new Color(hintSpriteBL.color.r, hintSpriteBL.color.g, hintSpriteBL.color.b, alpha);
				        }
						
        if (hintSpriteBR != null)
				        {
            hintSpriteBR.color = new Color(hintSpriteBR.color.r, hintSpriteBR.color.g, hintSpriteBR.color.b, alpha);
				        }
						
        if (hintText != null)
				        {
            hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, alpha);
				        }
						
						// End SetAlphaOnContent
				    }
					
					public void Enable(string text, float time = 3f)
				    {
						// turn the hint off, this is for interests without viewOnPlayer
						if (hint != null)
				        {
            hint.SetActive(false);
				        }
						
						// Store how long it stays for
						timeOut = time ;

						// Convert special rich text characters for interaction / color settings
						text = text.Replace ("<BR>", "\n");
						text = text.Replace("<color=yellow>", "<color=#feffc7>");
						
						// set the text string
						textRich = text ;
						
						// Convert rich text to non-rich
						text = text.Replace ("<color=#feffc7>", string.Empty);
						text = text.Replace("</color>", string.Empty);
						
						// store the text string the non-rich way
						textNonRich = text ;
						
						// Set our text to non-rich text
						inspectionText.text = textNonRich ;
						
						// Turn on
						inUse = true;
						
						// Set up the fade to be correct appropriately
						inspectionView.SetActive(true);
						spriteAlpha = 0f;
						fadeState = 0;
						
				    } // end Enable ()
					
					public void Enable(Interest interest)
				    {
						// Do a null check
						if (interest == null)
				        {
            return ;
				        }
						
						// Store how long it stays for
						timeOut = interest.displayTime ;
						
						// Convert special rich text characters for interaction / color settings
						var newText = string.Empty ;
						newText = interest.interestText.Replace("<BR>", "\n");
						newText = newText.Replace("<color=yellow>", "<color=#feffc7>");
						
						// set the text string
						textRich = newText ;
						
						// Convert rich text to non-rich
						newText = newText.Replace ("<color=#feffc7>", string.Empty);
						newText = newText.Replace("</color>", string.Empty);
						
						// store the text string the non-rich way
						textNonRich = newText ;
						
						// Set our text to non-rich text
						inspectionText.text = textNonRich ;
						
						// Turn on the content
						if (inspectionText.text != null && inspectionText.text != string.Empty) // if there is text, turn the window on
				        {
            inspectionView.SetActive(true);
				        }
						
						// Check for a hint on the player to display
						if (interest.displayOnPlayer == true)
				        {
            hintSpriteUL.sprite = interest.displayOnPlayerUL ;
            hintSpriteUR.sprite = interest.displayOnPlayerUR ;
            hintSpriteBL.sprite = interest.displayOnPlayerBL ;
            hintSpriteBR.sprite = interest.displayOnPlayerBR ;
            hintText.text = interest.displayOnPlayerText ;
						
            hint.SetActive(true);
				        }
        else
				        {
            hint.SetActive(false);
				        }
						
						// Update our objective status
						if (interest.objectiveOnEntry != null
            && interest.objectiveOnEntry != string.Empty
            && gameManager.objectiveText.text != interest.objectiveOnEntry) // if the objective is not already what we want
				        {
            gameManager.photonView.RPC ("UpdateObjectiveText", PhotonTargets.All, interest.objectiveOnEntry) ;
				        }
						
						// Turn everything on
						inUse = true;
						
						// Set default coloring up for fadeIn
						spriteAlpha = 0f;
						fadeState = 0;
						
				    } // end Enable ()
					
					
					
					public void Exit ()
				    {
						// Turn off the text
						inspectionText.text = textNonRich ;
						
						// Fade them all out
						fadeState = 2 ;
						
						// Turn off inspection control
						inUse = false ;
				        
				    } // end Exit ()
				}
