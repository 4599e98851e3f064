/*
 * Turns held direction keys into movement around planets for the locally owned player. On a
 * planet, a new or changed direction is projected onto the planet tangent at the standing point to
 * choose clockwise or counter-clockwise running, which is then added every frame; a jump stores
 * that tangent as the air direction. In the air, the stored direction is kept while the same
 * oriented input is held, and a new input replaces it with its own vector. The fields persist
 * between frames so orientation is recomputed only when input, planet or airborne state changes.
 */
using UnityEngine;
using System;

public class FreeControl : UserControl {
    /// <summary>
    /// getKeyboardDirection sets at most one horizontal and one vertical flag, so a value such as
    /// Left | Up is a diagonal.
    /// </summary>
    [Flags]
    private enum Direction {
        None= 0,
        Left= 0x1,
        Right= 0x2,
        Up= 0x4,
        Down= 0x8,
        // Bitfields
        Horizontal= Left | Right,
        Vertical= Up | Down
    }

    /// <summary>
    /// Below this absolute dot product the input is treated as perpendicular to the surface, and
    /// the player stands still.
    /// </summary>
    private const float DEAD_LIMIT= 0.01f;
    private bool m_clockwise;
    private bool m_standingStill;
    private Direction m_lastInput;
    private bool m_isOriented;
    private Vector2 m_airbornDirection;
    private bool m_isAirborn;
    private AbstractPlanet m_lastPlanet;

    public override void Update () {
        if (m_player != null && m_player.photonView.isMine) {
            base.Update();

            Direction movementInput= getKeyboardDirection();

            if (m_player.isStandingOnPlanet()) {
                AbstractPlanet currentPlanet= m_player.CurrentPlanet;
                // Holding the same key keeps the chosen rotation even as the tangent turns around
                // the planet; re-orientation happens only after landing on another planet, when
                // not oriented, or on a new input.
                if ((m_isAirborn &&
                    currentPlanet != m_lastPlanet) ||
                    (!m_isOriented || !movementInput.Equals(m_lastInput))) {
                    if (movementInput.Equals(Direction.None)) {
                        m_standingStill= true;
                        m_isOriented= false;
                    }
                    else {
                        orient(movementInput);
                    }

                    m_isAirborn= false;
                    m_lastInput= movementInput;
                }

                if (!m_standingStill) {
                    // Speed is added each frame, signed by rotation direction.
                    m_player.addRunningSpeed((m_clockwise) ? 
                        Time.deltaTime : -Time.deltaTime);
                }

                if (Input.GetKeyDown(Options.JumpKey)) {
                    // The tangent is flipped for counter-clockwise running, so the jump keeps the
                    // running direction.
                    m_airbornDirection= currentPlanet.transform.TransformDirection(
                        currentPlanet.getPlanetTangent(m_player.m_standingPoint));
                    if (!m_clockwise)
                        m_airbornDirection= -m_airbornDirection;
                    m_player.jump();
                }

                m_lastPlanet= currentPlanet;
            }
            else {
                m_isAirborn= true;
                if (movementInput.Equals(Direction.None)) {
                    m_isOriented= false;
                }
                else {
                    // m_lastInput is not updated in the air, so any input differing from the last
                    // grounded one recomputes the direction each frame.
                    if (!m_isOriented || !movementInput.Equals(m_lastInput)) {
                        m_isOriented= false;
                        m_airbornDirection= directionToVector(movementInput);
                    }

                    m_player.addAirMovement(m_airbornDirection);
                }

                // Releasing the jump key ends the jump early.
                if (m_player.IsJumping && !Input.GetKey(Options.JumpKey))
                    m_player.IsJumping= false;
            }
        }
    }

    /// <summary>
    /// Decides which way to rotate in depending on the input direction.
    /// </summary>
    /// <param name= "movementInput">
    /// Current input direction.
    /// </param>
    private void orient(Direction movementInput) {
        AbstractPlanet currentPlanet= m_player.CurrentPlanet;
        Vector2 playerTangent= currentPlanet.transform.TransformDirection(
            currentPlanet.getPlanetTangent(m_player.m_standingPoint));

        float moveScaleClockwise= Vector2.Dot(directionToVector(movementInput),
            playerTangent);
        // Example: Up pressed where the tangent is (1, 0) gives a dot product of 0, so the player
        // stands still and stays unoriented.
        m_standingStill= Mathf.Abs(moveScaleClockwise) < DEAD_LIMIT;
        if (!m_standingStill) {
            m_clockwise= moveScaleClockwise > 0;
            m_isOriented= true;
        }
    }
    
    /// <summary>
    /// Left wins over Right and Up wins over Down when both are held.
    /// </summary>
    private Direction getKeyboardDirection() {
        Direction result= Direction.None;
        if (Input.GetKey(Options.LeftKey))
            result= Direction.Left;
        else if (Input.GetKey(Options.RightKey))
            result= Direction.Right;
            
        if (Input.GetKey(Options.UpKey))
            result|= Direction.Up;
        else if (Input.GetKey(Options.DownKey))
            result|= Direction.Down;

        return result;
    }

    /// <summary>
    /// Builds the same flags from the raw Horizontal and Vertical axes, where negative values mean
    /// Left and Down.
    /// </summary>
    private Direction constructIntDirection() {
        Direction result= Direction.None;
        float val= Input.GetAxisRaw("Horizontal");
        if (val < 0)
            result= Direction.Left;
        else if (val > 0)
            result= Direction.Right;
        val= Input.GetAxisRaw("Vertical");
        if (val < 0)
            result|= Direction.Down;
        else if (val > 0)
            result|= Direction.Up;

        return result;
    }

    private Vector2 directionToVector(Direction d) {
        Vector2 result= Vector2.zero;
        if (!d.Equals(Direction.None)) {
            // Left maps to +x and Right to -x, as in getMovementInput; Left | Up gives (1, 1),
            // normalized to about (0.71, 0.71).
            if ((d & Direction.Left) != Direction.None)
                ++result.x;
            if ((d & Direction.Right) != Direction.None)
                --result.x;
            if ((d & Direction.Up) != Direction.None)
                ++result.y;
            if ((d & Direction.Down) != Direction.None)
                --result.y;
            result= result.normalized;
        }

        return result;
    }
}
