using UnityEngine;

/// <summary>
/// Used for testing things like firing, where you want to aim at stuff.
/// Do NOT use this controller for other actions, it's only for testing.
/// </summary>
public class DirectUserControl : UserControl {
	
	public override void Update () {
		if (m_player != null && m_player.photonView.isMine) {
			
			base.Update();
			
			Vector2 movementInput = getMovementInput();
			// Diagonal input is scaled down to unit length so it is not faster than one axis;
			// (1,1) becomes about (0.71,0.71).
			if (movementInput.sqrMagnitude > 1)
				movementInput.Normalize();
			
			if (m_player.CurrentPlanet != null) {
				AbstractPlanet currentPlanet = m_player.CurrentPlanet;
				if (movementInput.sqrMagnitude > 0) {
					Vector2 direction = currentPlanet.transform.TransformDirection(
						currentPlanet.getPlanetNormal(m_player.m_standingPoint)
						);
					Vector2 normal = new Vector2(-direction.y, direction.x);
					float normalRel = Vector2.Dot(movementInput, normal);
					// When the input points into the planet, the tangential part could be near
					// zero, so only its sign is kept and the run gets full speed.
					if (Vector2.Dot(movementInput, direction) < 0) {
						normalRel = Mathf.Sign(normalRel);
					}
					m_player.addRunningSpeed(normalRel * Time.deltaTime);
				}
                if ( Input.GetKey( Options.JumpKey ) )
                    m_player.jump();
			} else {
                if (m_player.IsJumping && !Input.GetKey(Options.JumpKey))
                    m_player.IsJumping = false;
				m_player.addAirMovement(movementInput);
			}
		}
	}
}
