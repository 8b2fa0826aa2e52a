/*
 * Shows a description of the selected inventory entry. When the UI event system selects this
 * object, OnSelect looks up the scene object named "Choices Selection", takes its Text component
 * and writes the description that matches this component's id. Each selectable slot carries its
 * own id, so the shared Text shows whichever slot was selected last.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventorySelectionChoiceUpdate : MonoBehaviour, ISelectHandler
{
	/// <summary>
	/// Picks the description in OnSelect. Values 0 to 24 and 99 have text; any other value leaves
	/// the panel blank.
	/// </summary>
	public int id = 0;

	#region EventSystem methods

	public void OnSelect(BaseEventData eventData)
	{
		// The lookup runs on every selection. If the object or its Text is absent, the call
		// returns without changing anything.
		GameObject choices = GameObject.Find("Choices Selection");
		if (choices == null) {
			return;
		}
		Text txt = choices.GetComponent<Text>();
		if (txt == null) {
			return;
		}
		// Cleared first so that an id without a case below, such as 25 or -1, shows an empty panel
		// instead of the previous entry's description.
		txt.text = string.Empty;

		switch (id) {
			case 0:
				txt.text = "Standard handgun with decent stopping power. Uses 9mm parabellum rounds.";
				break;
			case 1:
				txt.text = "Specialized handgun with increased stopping power. Uses 9mm parabellum rounds.";
				break;
			case 2:
				txt.text = "Smaller handgun with lower stopping power but higher rate of fire. Uses 9mm parabellum rounds.";
				break;
			case 3:
				txt.text = "Expert handgun. High stopping power but low magazine. Uses 9mm parabellum rounds.";
				break;
			case 4:
				txt.text = "Handcannon with tremendous stopping power. Fires .357 magnum rounds.";
				break;
			case 5:
				txt.text = "Old shotgun with low stopping power. Fires shotgun shells.";
				break;
			case 6:
				txt.text = "Tactical shotgun with improved handling. Fires shotgun shells.";
				break;
			case 7:
				txt.text = "Quick firing assault rifle with low stopping power. Uses 5.56mm rounds.";
				break;
			case 8:
				txt.text = "Specialized assault rifle that can pierce enemies. Uses 5.56mm rounds.";
				break;
			case 9:
				txt.text = "Combat knife with a serrated edge.";
				break;
			case 10:
				txt.text = "Fire axe with tremendous heft.";
				break;
			case 11:
				txt.text = "Climbing pick made into a makeshift weapon. Low durability.";
				break;
			case 12:
				txt.text = "Box of 9mm parabellum rounds for most handguns.";
				break;
			case 13:
				txt.text = "Box of shotgun shells for most shotguns.";
				break;
			case 14:
				txt.text = "Box of 5.56mm rounds for most assault rifles.";
				break;
			case 15:
				txt.text = "Box of .357 magnum rounds for revolvers.";
				break;
			case 16:
				txt.text = "Green mixture that can heal light wounds.";
				break;
			case 17:
				txt.text = "Red mixture that is useless on its own. Combine with Green Salve.";
				break;
			case 18:
				txt.text = "Blue mixture that is an effective anti-poison.";
				break;
			case 19:
				txt.text = "Purple mixture that can heal significant wounds.";
				break;
			case 20:
				txt.text = "Gold mixture that can heal significant wounds and poisons.";
				break;
			case 21:
				txt.text = "Anti-bacterial spray that can heal significant wounds.";
				break;
			case 22:
				txt.text = "Grenade launcher with great range but weak explosions.";
				break;
			case 23:
				txt.text = "Grenade launcher with short range but powerful explosions.";
				break;
			case 24:
				txt.text = "Grenade rounds for use in most launchers.";
				break;
			// The color tag only renders as yellow if the target Text has rich text enabled.
			case 99:
				txt.text = "<color=yellow>NOTE:</color> The Outbreak consumables store will open in your web browser outside of this application.";
				break;
			default:
				break;
		}
	}

	#endregion
}
