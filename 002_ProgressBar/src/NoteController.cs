using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NoteController : MonoBehaviour 
{
	private GameManager	gameManager;									// our GameManager object
	public Player curPlayerScript;										// curPlayer game object reference
	public GamePlayer curPlayer;										// curPlayer game object reference
	private GameObject	previous;										// previous page button
	private Text previousText;											// previous page button text
	private GameObject	next;											// next page button
	private Text nextText;												// next page button text
	private GameObject	exit;											// exit button

	private GameObject noteView = null;									// view for note UI
	private GameObject noteContent = null;								// content area for note object
	public	string[]	note;											// every page of the note
	public	int			page = 0;										// current page viewing
	public	bool inUse = false;											// is the note recevied system in us
	private float buttonTimer = 0.1f;									// demotos how long to wait before allowing a player to select a button (so we don't interact on first press)

	// Use this for initialization
	void Awake () 
	{
		gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		gameManager.noteController = this;

		noteView = GameObject.Find("NoteView");
		noteContent = GameObject.Find("Note Content");
		previous = GameObject.Find ("Previous Page");
		previousText = GameObject.Find ("Previous Page Text").GetComponent <Text>();
		next = GameObject.Find ("Next Page");
		nextText = GameObject.Find ("Next Page Text").GetComponent <Text>();
		exit = GameObject.Find ("Exit Note");
		exit.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		exit.GetComponent<Button>().onClick.AddListener(ExitButton);
		next.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		next.GetComponent<Button>().onClick.AddListener(NextButton);
		previous.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		previous.GetComponent<Button>().onClick.AddListener(PreviousButton);
		noteContent.GetComponent<Text>().supportRichText = true;
		noteView.SetActive(false);
	}

	void Update()
	{
		if (buttonTimer > 0f)
		{
			buttonTimer -= Time.deltaTime;

			if(buttonTimer <= 0f)
			{
				exit.GetComponent<Button>().interactable = true;
				next.GetComponent<Button>().interactable = true;
				previous.GetComponent<Button>().interactable = true;

				if (previous) 
				{
					EventSystem.current.SetSelectedGameObject(previous);
				}

				if (next) 
				{
					EventSystem.current.SetSelectedGameObject(next);
				}
			}
		}
	}

	// syncs the displayed screen with the selected note
	private void SyncNoteView()
	{
		noteContent.GetComponent<Text>().text = note[page];

		if (page+1 >= note.Length) 
		{
			nextText.text = "Exit";
		}
		else
		{
			nextText.text = "Next";
		}
	}

	// enables our MFD
	public void Enable(string[] noteContent)
	{
		curPlayer.blockPlayerAction = true;
		
		note = noteContent;
		page = 0;
		noteView.SetActive(true);
		exit.GetComponent<Button>().interactable = false;
		next.GetComponent<Button>().interactable = false;
		previous.GetComponent<Button>().interactable = false;
		buttonTimer = 0.1f;
		SyncNoteView();
		
		if (next) 
		{
			EventSystem.current.SetSelectedGameObject(next);
		}
		inUse = true;
	}

	// disables our MFD
	public void ExitButton()
	{
		if (exit) 
		{
			EventSystem.current.SetSelectedGameObject(exit);
		}

		curPlayer.blockPlayerAction = false;
		noteView.SetActive(false);
		inUse = false;
		gameManager.ResumeGame();
	}



	// clicks on our MFD next button
	private void NextButton()
	{
		if (page+1 >= note.Length) 
		{
			ExitButton();
			return;
		}

		page ++;
		SyncNoteView();
	}

	// clicks on our MFD previous button
	private void PreviousButton()
	{
		if (page-1 < 0) 
		{
			return;
		}
		
		page --;
		SyncNoteView();
	}
}
