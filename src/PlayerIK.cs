using UnityEngine;

[RequireComponent (typeof (Animator))]
public class PlayerIK : MonoBehaviour {

	public float lookWeight = 0.9f;
	public float lookAtZ = 2f;
	public float handDistance = 1f;
	public Vector3 leftFeetPos;
	public Vector3 rightFeetPos;
	public float leftFeetXRotation;
	public float leftFeetYRotation;
	public float rightFeetXRotation;
	public float rightFeetYRotation;
	public float runningSpeedFeetIKLimit;
	public Vector3 aimOffset = Vector3.right;
    public float lowerDelay = 1f; // time to wait before lowering arms
    public float lowerDuration = 1f; // time use to lower arms
    public float feetHeight; // distance above ground of the heel
    
	[HideInInspector]
	private float lowerLeftTime; // the time to lower left arm
	[HideInInspector]
	private float lowerRightTime; // the time to lower right arm
	public bool LeftArmUp { // is the left arm up
		// The arm counts as up only while its lower time is still in the future; setting it false
		// stores 0, which is always past.
		get { return lowerLeftTime > Time.time; }
		set {
			if (value) {
				lowerLeftTime = Time.time + lowerDelay;
			}
			else {
				lowerLeftTime = 0;
			}
		}
	}
	
	public bool RightArmUp { // is the right arm up
		get { return lowerRightTime > Time.time; }
		set {
			if (value) {
				lowerRightTime = Time.time + lowerDelay;
			}
			else {
				lowerRightTime = 0;
			}
		}
	}
	
    // current time for lowering the left arm
	public float LeftTimeLeft { 
		get { return lowerLeftTime - Time.time; }
		set {
			// The value is seconds remaining; zero or negative leaves the arm down.
			lowerLeftTime = value + Time.time;
		}
	}
    // current time for lowering the right arm
	public float RightTimeLeft {
		get { return lowerRightTime - Time.time; }
		set {
			lowerRightTime = value + Time.time;
		}
	}
	
	private Player player;
	private Animator playerAnimator;
	private Transform torsoBone;
	
	void OnAnimatorIK(int layerIndex) {
        // find the player and caches it
		if (player == null) {
			// Each lookup returns early, so no IK is applied this frame until everything is found.
			player = transform.GetComponentFromParent<Player>();
            if (player == null) {
                Debug.Log("PlayerIK cannot find player", this);
                return;
            }
        }
        // find the player animator and caches it
		if (playerAnimator == null) {
			playerAnimator = GetComponent<Animator>();
            if(playerAnimator == null) {
                Debug.Log("PlayerIK cannot find player animator", this);
                return;
            }
        }
        // cache the torse bone
		if (torsoBone == null) {
			// grab the transform from the Animator
			torsoBone = playerAnimator.GetBoneTransform(HumanBodyBones.Chest);
			
			if (torsoBone == null) {
				Debug.Log("Failed to find torso");
				return;
			}
		}
        // make sure there is a weapon system
		if (player.m_weaponSystem == null) {
            Debug.Log("PlayerIK could not find a weapon system", this);
            return;
        }

        upperBodyIK ();
		feetIK ();
		headIK ();
	}

	private void feetIK() {
		float weight = 1f;
		// A limit of zero means any movement turns foot IK off instead of dividing by zero.
		if (runningSpeedFeetIKLimit == 0) {
			if (player.m_currentRunningSpeed != 0) {
				weight = 0;
			}
		} else {
			// Weight drops linearly with speed. With a limit of 4 and a speed of 2 it is 0.5, and
			// at or beyond the limit it is 0 or less, so foot IK is switched off.
			weight -= Mathf.Abs (player.m_currentRunningSpeed) / runningSpeedFeetIKLimit;
		}

        AbstractPlanet planet = player.CurrentPlanet;
        if (weight > 0 && planet != null) {
            feetIK(AvatarIKGoal.LeftFoot, weight, leftFeetPos, leftFeetXRotation, leftFeetYRotation);
            feetIK(AvatarIKGoal.RightFoot, weight, rightFeetPos, rightFeetXRotation, rightFeetYRotation);
        }
        // disable all IK if there is no weight or there is no planet
        else {
            playerAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0);
            playerAnimator.SetIKPositionWeight (AvatarIKGoal.RightFoot, 0);
            playerAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0);
            playerAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0);
        }
	}

    private void feetIK(AvatarIKGoal foot, float weight, Vector3 feetPos, float xRotation, float yRotation) {
        AbstractPlanet planet = player.CurrentPlanet;
        if (planet == null) {
            // Callers must check the planet first; this overload assumes one exists.
            throw new System.InvalidOperationException();
        }
        // enable foot IK
        playerAnimator.SetIKPositionWeight(foot, weight);
        playerAnimator.SetIKRotationWeight(foot, weight);
        // the foot position in world coordinates
        Vector3 point = transform.TransformPoint(feetPos);
        float z = point.z;
        // the point on the planet where the foot should go
        float pointOnLine = planet.globalPositionToPoint(point);
        // The foot is snapped onto the planet surface, then lifted feetHeight along the surface
        // normal.
        Vector3 newPoint = planet.pointToGlobalPosition(pointOnLine) + planet.getGlobalNormal(pointOnLine)*feetHeight;
        Debug.DrawLine(point, newPoint);
        // the z ends up being funky, so just set it to the original
        newPoint.z = z;
        playerAnimator.SetIKPosition(foot, newPoint);
        // rotate the foot to be on the ground
        playerAnimator.SetIKRotation(foot, Quaternion.AngleAxis(Mathf.Rad2Deg*planet.getPlanetNormalAngle(pointOnLine) - 90 + planet.transform.eulerAngles.z + xRotation, Vector3.forward) * Quaternion.AngleAxis(yRotation + transform.localEulerAngles.y, Vector3.up));
    }

	private void upperBodyIK(){
		if (handDistance == 0) {
			Debug.LogError ("PlayerIK hand distance is zero");
			return;
		}
        if (player.getInputs() == null) {
            Debug.LogError("PlayerIK could not find player inputs");
            return;
        }
		
        // mouse position relative to torso
		Vector3 aimDirection = (Vector3)player.getInputs ().getMousePosition () - player.transform.TransformPoint (player.m_shootPoint);
        // don't aim if you are aiming on the torso
		if (aimDirection.Equals (Vector3.zero)) {
			return;
        }
        aimDirection.Normalize();
        float side = Vector3.Dot(aimDirection, player.transform.right);
        float y = transform.localEulerAngles.y;
        // localEulerAngles.y is reported as 0..360, so it is folded to keep left turns negative.
        if (y > 180) {
            y -= 360;
        }
        y /= 70;
        // y is folded to -180..180 degrees and scaled so 70 degrees gives 1, and side is in -1..1,
        // so (y - side + 2)/4 stays in 0..1 while the turn is within 70 degrees. For example, y =
        // 0 and side = -1 gives 0.75, and y = 70 and side = -1 gives 1.
        playerAnimator.SetFloat("Turning", (y - side + 2)/4);

        aimDirection *= handDistance;
        // directional angle the player is aiming in
        float angle = GameMathHelper.getInstance().getDirection(aimDirection);
        // the source of the aiming for the left arm
        Vector3 aimSource = aimOffset + player.m_shootPoint;
        setAnimationAim(AvatarIKGoal.LeftHand, aimDirection, angle, aimSource, player.getInputs().isButtonDown(PlayerInputs.Button.Fire1), ref lowerLeftTime, false);
        // The right hand uses the negated offset x; y and z stay the same as for the left hand.
        aimSource.x = -aimOffset.x;
        setAnimationAim(AvatarIKGoal.RightHand, aimDirection, angle, aimSource, player.getInputs().isButtonDown(PlayerInputs.Button.Fire2), ref lowerRightTime, true);
	}
	
	private void setAnimationAim(AvatarIKGoal hand, Vector3 aimDirection, float aimAngle, Vector3 aimSource, bool buttonDown, ref float lowerTime, bool rightHand) {
		// the player starts aiming
        if (buttonDown) {
            lowerTime = Time.time + lowerDelay;
        }
        // the amount of IK being used
        float weight = Mathf.Clamp01((lowerTime + lowerDuration - Time.time)/lowerDuration);

        // enable hand IK
        playerAnimator.SetIKPositionWeight(hand, weight);
		playerAnimator.SetIKRotationWeight(hand, weight);

        if (weight > 0) {
            // the rotation is the direction it is being aim, and then the x and z axis of the normalized
            // aim direction in local space of the player multiplied by negative to get which
            // direction to roll the hand
            Vector2 localAim = player.transform.InverseTransformDirection(aimDirection.normalized);
            // This becomes the hand's up vector; it is flipped for the right hand so the two hands
            // roll in mirror.
            Vector3 localRot = new Vector3(-Mathf.Abs(localAim.y), 0, localAim.x);
            if (rightHand) {
                localRot *= -1;
            }
            Quaternion rotation = Quaternion.LookRotation(aimDirection, player.transform.TransformDirection(localRot));
			playerAnimator.SetIKRotation(hand, rotation);
			// the position is the aimSource with the aimDirection
			Vector3 position = player.transform.TransformPoint (aimSource) + aimDirection;
			// this distorts the arms away from each other when the aim point is close to aim source
			if (rightHand && localAim.x < 0) {
				position.z += Mathf.Min (3, 3*-localAim.x);
			}
			else if (!rightHand && localAim.x > 0) {
				position.z += Mathf.Min (3, 3*localAim.x);
			}
			playerAnimator.SetIKPosition(hand, position);
		}
	}
	
	private void headIK(){
        if (player.getInputs() == null) {
            Debug.LogError("PlayerIK could not find player inputs");
            return;
        }
        // set the head look IK
		playerAnimator.SetLookAtWeight(lookWeight);
        // look at the mouse position (z is set to 2 to guarantee the head moves enough for aiming 
        //  while looking) 
		Vector3 lookPosition = player.getInputs().getMousePosition();
		// The mouse z is replaced so the head always looks at a fixed depth.
		lookPosition.z = lookAtZ;
		playerAnimator.SetLookAtPosition(lookPosition);
    }
}
