using UnityEngine;

/// <summary>
/// A class that is able to provide an object with movement
/// and aim-related input and thus allows players to control
/// said object in one way or another.
/// </summary>
public abstract class UserControl : MonoBehaviour {
	public bool joystickAim= false;
	
	/// <summary>
	/// The player object attached to the current game object is
	/// the specific instance of this class we want to study in a certain situation.
	/// </summary>
	protected Player m_player;
	private Vector2 m_aim;
	
	/// <summary>
	/// The point where the Player is actually allowed to aim to at least.
	/// Mostly so that the joystick doesn't calculate erratically around the center.
	/// </summary>
	public static float minimumJoyAim= 0.1f;

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	public virtual void Update() {
		setAimPosition();
	}

	/// <summary>
	/// Gets the current aim direction. The returned value is
	/// in screen space, i.e. confined to the screen dimensions.
	/// </summary>
	/// <returns>
	/// 2D vector defining the angle the player is aiming at.
	/// </returns>
	public virtual Vector2 getAimingAt() {
		return m_aim;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake() {
		m_player= this.GetComponent<Player>();
	}
	
	public virtual Vector2 getMovementInput() {
		Vector2 result;
		result= new Vector2();
		if(Input.GetKey(Options.LeftKey))
			result.x= 1;
		else if(Input.GetKey(Options.RightKey))
			result.x= -1;
			
		if(Input.GetKey(Options.UpKey))
			result.y= 1;
		else if(Input.GetKey(Options.DownKey))
			result.y= -1;

		return result;
	}
	
	/// <summary>
	/// Called when we want to update our perception
	/// of what we are or currently want to aim at.
	/// </summary>
	protected virtual void setAimPosition() {
		Vector2 currentJoyStick= new Vector2();
		currentJoyStick.x= Input.GetAxis("Joystick Direction X");
		currentJoyStick.y= Input.GetAxis("Joystick Direction Y");
		
		joystickAim= (currentJoyStick.sqrMagnitude > 0 ||
			(joystickAim && !Input.GetMouseButton(0)));
		if (joystickAim) {
			if (currentJoyStick.sqrMagnitude == 0) {
				if (m_aim.magnitude < minimumJoyAim)
					currentJoyStick= new Vector2(minimumJoyAim, 0);
				else
					return;
			}
			else if (currentJoyStick.magnitude < minimumJoyAim) {
				currentJoyStick= currentJoyStick.normalized * minimumJoyAim;
			}
			else if (currentJoyStick.sqrMagnitude > 1) {
				currentJoyStick.Normalize();
			}
			
			Vector2 screenDimensions= new Vector2(Screen.width, Screen.height);
			float maxDiameter= Mathf.Min(screenDimensions.x, screenDimensions.y) / 2;
			m_aim= screenDimensions / 2 + (currentJoyStick * maxDiameter);
		}
		else {
			m_aim= Input.mousePosition;
		}
	}
}
