using UnityEngine;

/// <summary>
/// Main cannon visuals behaviour.
/// </summary>
public class MainCannonVisuals : MonoBehaviour {
	/// <summary>
	/// The charge holder for reading charge progress.
	/// </summary>
	public MainBase chargeHolder;
	public float chargeStart = 0.25f;
	public float acceleration = 1f;
	public float topRotationSpeed = 90f;
	private float rotationSpeed;
	public Vector3 rotationAxis = Vector3.right;
	private bool rotationHasStarted;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		if(chargeHolder == null) {
			chargeHolder = findObjectEnablerInParents(transform.parent);
		}
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	public void Update() {
		if(rotationHasStarted) {
			transform.Rotate(rotationAxis, (rotationSpeed = Mathf.Min(rotationSpeed + (acceleration * Time.deltaTime), topRotationSpeed)) * Time.deltaTime);
		} else if(chargeHolder != null && chargeHolder.getRelativeCharge() >= chargeStart) {
			rotationHasStarted = true;
		}
	}

	/// <summary>
	/// Recursively attempts to find a main base from the specified parent.
	/// </summary>
	/// <param name="a_parent">The transform to start searching from.</param>
	/// <returns>The <see cref="MainBase"/> found, or a null value if no main base was found from the specified parent.</returns>
	private MainBase findObjectEnablerInParents(Transform a_parent) {
		if(a_parent != null) {
			MainBaseObjectEnabler objEnabler = a_parent.GetComponent<MainBaseObjectEnabler>();
			if(objEnabler != null) {
				if(objEnabler.MainBase == null && !objEnabler.findMainBase()) {
					return findObjectEnablerInParents(a_parent.parent);
				}
				return objEnabler.MainBase;
			} else {
				return findObjectEnablerInParents(a_parent.parent);
			}
		}
		return null;
	}
}
