/*
 * Tracks Player-tagged objects inside this trigger and shows their count against all Player
 * objects on a child TextMesh, turning it red while a Zombie-tagged enemy is within monsterRadius.
 * Once a second, and on each entry, the master client or an offline game checks whether everyone
 * is inside with no zombie near, then sends the Victory RPC to all. Both the readout and the check
 * stop once VictoryController's state is VICTORY.
 */
using System.Collections.Generic;
using UnityEngine;

public class VictoryZone: MonoBehaviour {
	GameManager gameManager;
	Player[] players;
	
	TextMesh victoryReadout;

	float playerTimer;
	float monsterRadius = 1.3f;
	float monsterWarningTimer;

	/// <summary>
	/// Objects of the tagged players currently inside; destroyed ones are culled before each count.
	/// </summary>
	List<GameObject> insideList = new List<GameObject>();

	void Start() {
		gameManager = FindObjectOfType<GameManager>();
		victoryReadout = gameObject.GetComponentInChildren<TextMesh>();
		UpdatePlayerText();
	}

	void Update() {
		if(monsterWarningTimer > 0)
		{
			monsterWarningTimer -= Time.deltaTime;
		}

		playerTimer -= Time.deltaTime;
		if(playerTimer <= 0)
		{
			UpdatePlayerText();
			if(PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
			{
				CheckVictory();
			}

			playerTimer = 1f;
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if(collision.gameObject.tag != "Player")
		{
			return;
		}

		if(!insideList.Contains(collision.gameObject))
		{
			insideList.Add(collision.gameObject);
		}

		UpdatePlayerText();
		if(PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
		{
			CheckVictory();
		}
	}

	void OnTriggerExit2D(Collider2D collision) {
		if(collision.gameObject.tag != "Player")
		{
			return;
		}

		if(insideList.Contains(collision.gameObject))
		{
			insideList.Remove(collision.gameObject);
		}

		UpdatePlayerText();
	}

	void CullInsideList()
	{
		if(insideList == null || insideList.Count == 0)
		{
			return;
		}

		// Iterating backwards keeps RemoveAt from shifting entries that have not been visited yet.
		for(int i = insideList.Count - 1; i >= 0; i--)
		{
			if(insideList[i] == null)
			{
				insideList.RemoveAt(i);
			}
		}
	}

	void UpdatePlayerText()
	{
		if(victoryReadout == null)
		{
			return;
		}

		if(gameManager.victoryController != null && gameManager.victoryController.state == VictoryController.EndState.VICTORY)
		{
			return;
		}

		players = FindObjectsOfType<Player>();

		CullInsideList();

		if(MonstersInZone())
		{
			victoryReadout.text = "<color=red>Evac Zone\n" + insideList.Count.ToString() + "/" + players.Length.ToString() + "</color>";
		}

		else
		{
			victoryReadout.text = "Evac Zone\n" + insideList.Count.ToString() + "/" + players.Length.ToString();
		}
	}

	void CheckVictory()
	{
		if(!PhotonNetwork.offlineMode && !PhotonNetwork.isMasterClient)
		{
			return;
		}

		if(gameManager.victoryController != null && gameManager.victoryController.state == VictoryController.EndState.VICTORY)
		{
			return;
		}

		CullInsideList();

		if(insideList == null || insideList.Count == 0)
		{
			return;
		}

		// A nearby zombie blocks victory. The check repeats every second, but the on-screen
		// warning shows at most once per 15 seconds.
		if(MonstersInZone())
		{
			if(insideList != null && insideList.Count > 0  && monsterWarningTimer <= 0)
			{
				gameManager.inspectionController.Enable("The evac zone must be clear of monsters!",  3f);
				monsterWarningTimer = 15f;
			}

			Debug.Log("Zombie too close to victory zone. Can't victory.");
			return;
		}

		players = FindObjectsOfType<Player>();
		if(players == null || players.Length == 0)
		{
			return;
		}

		// Everyone must be inside: with 3 Player objects, 3 are needed. PhotonTargets.All also
		// delivers the RPC to this client.
		if(insideList.Count >= players.Length)
		{
			gameManager.photonView.RPC("Victory", PhotonTargets.All);
		}
	}

	bool MonstersInZone()
	{
		// Only colliders on the Enemies layer are tested, and then only the Zombie tag counts.
		Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), monsterRadius, 1 << LayerMask.NameToLayer("Enemies"));
		for(int i = 0; i < hits.Length; i++)
		{
			if(hits[i].gameObject.tag == "Zombie")
			{
				return true;
			}
		}

		return false;
	}
}
