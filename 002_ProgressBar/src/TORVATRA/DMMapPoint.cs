using UnityEngine;
 
namespace TORVATRA{
	/// <summary>
	/// A point that belongs to a given DMMapShape.
	/// </summary>
	[System.Serializable]
	[ExecuteInEditMode]
	public class DMMapPoint : MonoBehaviour {
		
		/// <summary>
		/// The DMMapShape that owns the point.
		/// </summary>
		[HideInInspector]
		public DMMapShape parentShape;
		
		/// <summary>
		/// Events the on destroy.
		/// Removes the point from the parent shape whenever this point is destroyed.
		/// </summary>
		public void OnDestroy() {
			
			// Runs on every destroy, edit mode included, so the owning shape drops this point.
			if (parentShape != null)
				parentShape.RemovePoint(this);
			
			parentShape = null;
		}
	}

}
