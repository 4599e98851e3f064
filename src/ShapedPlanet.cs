/*
 * Models a closed polygon planet whose surface is measured by arc length, called a point.
 * vertexPositions holds the local-space corners, and vertexPoints holds the running perimeter
 * length at the end of each edge, so its last entry is the circumference. Edge i runs from vertex
 * i to vertex i+1, wrapping to vertex 0, and covers points from vertexPoints[i-1] (or 0) up to
 * vertexPoints[i]. Position, normal and tangent lookups find the edge by binary search over
 * vertexPoints. The mutators recalculate points from the first affected edge so the two arrays
 * stay in step. movePlayerAlongSurface walks a standing player corner by corner each frame and
 * either stops the player, lets it follow the surface, or launches it off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShapedPlanet : AbstractPlanet, MeshImport {
	[HideInInspector]
	[SerializeField]
	private Vector2[] vertexPositions;
	/// <summary>
	/// Not serialized, so Awake rebuilds it. For a unit square ordered (0,0),(1,0),(1,1),(0,1) it
	/// is {1,2,3,4}, giving a circumference of 4.
	/// </summary>
	private float[] vertexPoints;
	
	/// <summary>
	/// Threshold on Dot(tangent * pointMovement, normal) at a convex corner; above it the player is
	/// launched off the planet.
	/// </summary>
	public float movementGrip = 10.0f;
	// Minimum leave speed horizontal.
	private float minimumLeaveSpeedHorizontal = 5.0f;
	// Run over edge height.
	private float runOverEdgeHeight = 0.2f;
	
	public void Start() {
		if(collider == null || (collider is MeshCollider && ((MeshCollider)collider).sharedMesh == null)) {
			ColliderCreatorWindow.createMeshForShape(this, 1);
		}
	}
	
	public override Vector2 getClosestGlobalPosition(Vector2 globalPosition) {
		// Converts to local space, queries there, and converts the result back to world space.
		return (Vector2)transform.TransformPoint(getClosestPosition((Vector2)transform.InverseTransformPoint(globalPosition)));
	}
	
	/// <summary>
	/// Scans every edge and keeps the first one with the smallest distance. The result is that
	/// edge's start point plus the relative distance the edge reports.
	/// </summary>
	public override float positionToPoint(Vector3 localPosition) {
		EdgeCollection.Edge? closestEdge = null;
		float closestDistance = Mathf.Infinity;
		float relativeDistance = 0.0f;
		foreach(EdgeCollection.Edge edge in getEdges()) {
			float thisRelativeDistance;
			Vector2 closestPos = edge.getClosestPosition(localPosition, out thisRelativeDistance);
			float dist = Vector2.Distance(localPosition, closestPos);
			if(dist < closestDistance) {
				closestEdge = edge;
				closestDistance = dist;
				relativeDistance = thisRelativeDistance;
			}
		}
		if(closestEdge != null) {
			return getStartPoint(closestEdge.Value) + relativeDistance;
		}
		return 0;
	}
	
	public override Vector3 getPlanetNormal(float atPoint) {
		int edgeIndex = getEdgeIndexFromPoint(atPoint);
		// In case its the first point of the edge, also incorporate the last edge
		if(atPoint == vertexPoints[edgeIndex]) {
			return (getPlanetNormal(edgeIndex) + getPlanetNormal(GameMathHelper.mod(edgeIndex - 1, vertexPoints.Length))).normalized;
		} else {
			return getPlanetNormal(edgeIndex);
		}
	}
	
	/// <summary>
	/// Rotates the edge direction by 90 degrees to (-y, x) and flips it if it points toward the
	/// local origin. Example: edge (1,-1)→(1,1) gives diff (0,2), rotated (-2,0); its dot with
	/// (1,-1) is -2, so it flips to (1,0). Zero-length edges still throw here, even though
	/// calculatePoints gives them float.Epsilon length.
	/// </summary>
	private Vector3 getPlanetNormal(int atEdge) {
		EdgeCollection.Edge edge = getEdgeFromIndex(atEdge);
		Vector2 diff = edge.endPoint - edge.startPoint;
		if(diff.Equals(Vector2.zero)) {
			throw new InvalidOperationException("Cannot get normal from a edge with zero length. Edge number " + atEdge);
		}
		diff = new Vector2(-diff.y, diff.x);
		// Make even normals always face away from the planet center.
		if(Vector2.Dot(diff, edge.startPoint) < 0) {
			diff = -diff;
		}
		return (Vector3)diff.normalized;
	}
	
	public override Vector2 getPlanetTangent(float atPoint) {
		int edgeIndex = getEdgeIndexFromPoint(atPoint);
		// In case its the first point of the edge, also incorporate the last edge
		if(atPoint == vertexPoints[edgeIndex]) {
			return (getPlanetTangent(edgeIndex) + getPlanetTangent(GameMathHelper.mod(edgeIndex - 1, vertexPoints.Length))).normalized;
		} else {
			return getPlanetTangent(edgeIndex);
		}
	}
	
	/// <summary>
	/// Unit direction from the start vertex to the end vertex, which is the direction of increasing
	/// point.
	/// </summary>
	public Vector2 getPlanetTangent(int atEdge) {
		EdgeCollection.Edge edge = getEdgeFromIndex(atEdge);
		return (edge.endPoint - edge.startPoint).normalized;
	}

	public override void movePlayerAlongSurface(Player player) {
		if(player == null) {
			throw new System.ArgumentNullException("player");
		}
		if(player.CurrentPlanet != this) {
			throw new System.ArgumentException("cannot move player along a surface it's not standing on", "player");
		}

		// Movement is in point units. When the walk launches the player, the transform and visual
		// updates are skipped because the player no longer belongs to this planet.
		var movement = Time.deltaTime * (player.m_currentRunningSpeed + player.m_inheritedGroundSpeed);
		if(movement != 0)
			if(!movePlayerAlongSurface(player, movement)) {
				return;
			}
		
		updatePlayerTransform(player);
		updatePlayerVisuals(player);
	}

	public void OnDrawGizmosSelected() {
		// getEdges throws InvalidOperationException with fewer than two vertices, and the gizmo
		// then draws nothing.
		try {
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = Color.green;
			foreach(EdgeCollection.Edge edge in getEdges()) {
				Gizmos.DrawLine((Vector3)edge.startPoint, (Vector3)edge.endPoint);
			}
		} catch(InvalidOperationException) {
			
		}
	}

	/// <summary>
	/// Returns false only when the player has been launched off the surface. leftToMove is the
	/// signed distance to the next vertex in the direction of movement. Example: points {1,2,3,4},
	/// standing at 1.5, moving +0.8: the edge is 1, leftToMove = -1.5 + 2 = 0.5, so one corner at
	/// vertex 2 is crossed. Moving -0.8 instead gives -1.5 + 1 = -0.5, toward vertex 1.
	/// </summary>
	private bool movePlayerAlongSurface(Player player, float pointMovement) {
		// this will always correspond to the point of the edge itself, not to which side the point is closest to
		int currentEdge = this.getEdgeIndexFromPoint(player.m_standingPoint);
		// movement left (- pointMovement) from current point to next vertex
		float leftToMove = -player.m_standingPoint;
		if(pointMovement == 0)
			return true;
		if(pointMovement > 0)
			leftToMove += getPoint(currentEdge);
		else
			leftToMove += currentEdge == 0 ? 0 : getPoint(currentEdge - 1);

		bool stand = true;
		var max = Count;
		int nextEdge = currentEdge;
		// find the next edge
		if(pointMovement > 0) {
			// Moving forward, the next corner is the start vertex of the following edge, wrapping
			// to 0.
			if(++nextEdge == max) {
				nextEdge = 0;
			}
		}
		// One iteration per corner the movement passes. leftToMove grows by the length of the edge
		// beyond each corner.
		while(Mathf.Abs(leftToMove) < Mathf.Abs(pointMovement)) {
			// The edge that ends at vertex nextEdge, with vertex 0 wrapping to the last edge.
			int previousEdge = (nextEdge == 0 ? Count : nextEdge) - 1;
			
			var point = getPosition(nextEdge);
			// Normal of the edge being entered. Tangent is the travel direction along the edge
			// being left, negated when moving backward.
			var normal = (Vector2)getPlanetNormal(pointMovement > 0 ? nextEdge : previousEdge);
			// check if we're intersecting the edge we're moving to
			var gravity = (Vector2)transform.InverseTransformDirection(player.GravityBody.getGravityForce2DFromPosition(
				transform.TransformPoint(point + normal * player.m_standingRadius)
				));
			var tangent = pointMovement > 0 ? getPlanetTangent(previousEdge) : -getPlanetTangent(nextEdge);
			// With vertices ordered counterclockwise, as importMesh sorts them, this is the
			// outward normal of the edge being left in either direction. Example: tangent (0,1)
			// moving forward gives (1,0).
			var otherNormal = new Vector2(tangent.y * Mathf.Sign(pointMovement), tangent.x * -Mathf.Sign(pointMovement));
			// special case where we're walking ON TOP of a corner; we need to know the direction of the gravity body.
			// Projecting the gravity force onto the normal is insufficient, as the gravity direction may not be perpendicular the normal
			bool checkIfOverCorner = Vector2.Dot(normal, gravity) <= -STAND_GRAVITY_LIMIT;
			// A negative dot means the entered edge faces back against the travel direction, as
			// when a floor meets a wall ahead, so the corner closes in on the player.
			if(Vector2.Dot(normal, tangent) < 0) {
				// intersecting
				// check if the players position is past both edges. If we're not, we simply set its position to the intersection between these two edges
				// and set its velocity to zero
				var nextNormal = new Vector2(normal.y * -Mathf.Sign(pointMovement), normal.x * Mathf.Sign(pointMovement));
				// non need to check if we're standing on the corner
				if(checkIfOverCorner) {
					// Running speed is scaled by the dot of the old direction with nextNormal, a
					// vector along the new edge.
					player.m_currentRunningSpeed *= Vector2.Dot(tangent, nextNormal);
				} else {
					player.m_currentRunningSpeed = 0;
					player.m_inheritedGroundSpeed = 0;
					// The player halts near the corner. stand = false skips the end-of-walk wrap
					// and the radius check.
					player.m_standingPoint = (getPoint(nextEdge) - (otherNormal.x - normal.x) / (tangent.x - nextNormal.x));
					stand = false;
					break;
				}
			} else if((!checkIfOverCorner) || Vector2.Dot(tangent * pointMovement, normal) > movementGrip) {
				// Placed past the corner by the overshoot. Example: moving 0.8 with 0.5 left puts
				// it 0.3 beyond, raised by the standing radius plus runOverEdgeHeight.
				player.transform.localPosition = (Vector3)(
					point + otherNormal * (player.m_standingRadius + runOverEdgeHeight) + tangent * Mathf.Abs(pointMovement - leftToMove));
				var initialVelocity = transform.TransformDirection(
				    tangent * Mathf.Max(Mathf.Abs(pointMovement) / Time.deltaTime, minimumLeaveSpeedHorizontal));
				// Detaching comes before setting the velocity. The leave speed is at least
				// minimumLeaveSpeedHorizontal.
				player.setCurrentPlanetToNull();
				player.rigidbody.velocity = initialVelocity;
				return false;
			}
			if(pointMovement > 0) {
				leftToMove += getEdgeLength(nextEdge);
			} else {
				leftToMove -= getEdgeLength(previousEdge);
			}
			// Steps to the following corner in the direction of movement, wrapping through mod.
			nextEdge = GameMathHelper.mod(nextEdge + (int)Mathf.Sign(pointMovement), max);
		}
		if(stand) {
			// Wraps into the circumference. Example: circumference 4, 3.7 + 0.8 gives 0.5.
			player.m_standingPoint = GameMathHelper.mod(player.m_standingPoint + pointMovement, getCircumference());
			//assume player is standing on nextEdge. Test to see if it's possible for player to stand on previousEdge
			//also do it if player is on the edge (even/grind mode)
			int previousEdge = (nextEdge == 0 ? Count : nextEdge) - 1;
			var normal = (Vector2)getPlanetNormal(pointMovement > 0 ? nextEdge : previousEdge);
			var tangent = pointMovement > 0 ? getPlanetTangent(previousEdge) : -getPlanetTangent(nextEdge);
			var point = getPosition(nextEdge);
			if(Vector2.Dot(normal, tangent) < 0) {
				var nextNormal = new Vector2(normal.y * -Mathf.Sign(pointMovement), normal.x * Mathf.Sign(pointMovement));
				var otherNormal = new Vector2(tangent.y * Mathf.Sign(pointMovement), tangent.x * -Mathf.Sign(pointMovement));
				// Point on the player's side of the corner where a circle of standingRadius
				// touches both edges.
				var intersection = getPoint(previousEdge)
					- Mathf.Sign(pointMovement) * player.m_standingRadius * ((otherNormal.x - normal.x) / (tangent.x + nextNormal.x));
				Debug.DrawRay(transform.TransformPoint(point + normal * player.m_standingRadius),
					transform.TransformDirection(nextNormal));
				Debug.DrawRay(transform.TransformPoint(point + otherNormal * player.m_standingRadius),
					transform.TransformDirection(-tangent));
				Debug.DrawRay(pointToGlobalPosition(intersection),
				              transform.TransformDirection(otherNormal) * player.m_standingRadius, Color.blue);
				// Mirror of the intersection about the corner, that is 2 * corner − intersection.
				Debug.DrawRay(pointToGlobalPosition(2 * getPoint(previousEdge) - intersection),
				              transform.TransformDirection(normal) * player.m_standingRadius, Color.cyan);
				// The player has moved past the point where its radius fits against a closing
				// corner ahead.
				if(pointMovement > 0 ? player.m_standingPoint > intersection : player.m_standingPoint < intersection) {
					var gravity = (Vector2)transform.InverseTransformDirection(player.GravityBody.getGravityForce2DFromPosition(transform.TransformPoint(point)));
					if(Vector2.Dot(normal, gravity) > -STAND_GRAVITY_LIMIT) {
						player.m_standingPoint = intersection;
						player.m_currentRunningSpeed = 0;
						player.m_inheritedGroundSpeed = 0;
					} else {
						// Skips the span that the radius cannot occupy. Example: corner at 3,
						// intersection 2.8, standing 2.9 gives 2.9 + 0.4 = 3.3.
						player.m_standingPoint += 2 * (getPoint(previousEdge) - intersection);
						player.m_currentRunningSpeed *= Vector2.Dot(tangent, nextNormal);
					}
				
				}
			}
		}
		return true;
	}
	
	public void Awake() {
		if(vertexPositions != null) {
			vertexPoints = new float[vertexPositions.Length];
			calculatePoints();
		}
	}
	
	/// <summary>
	/// The setter resizes both arrays and recalculates from the edge before the first changed
	/// vertex, because the old closing edge changes too. Example: 4→6 recalculates from edge 3. New
	/// vertices default to (0,0). In the null branch no points are computed.
	/// </summary>
	public int Count {
		get { return vertexPositions == null ? 0 : vertexPositions.Length; }
		set {
			if(vertexPositions == null) {
				vertexPositions = new Vector2[value];
				vertexPoints = new float[value];
			} else {
				Array.Resize(ref vertexPositions, value);
				if(vertexPoints == null) {
					vertexPoints = new float[value];
					calculatePoints();
				} else {
					int oldLength = vertexPoints.Length;
					Array.Resize(ref vertexPoints, value);
					if(oldLength != value) {
						calculatePoints(Mathf.Max(0, Mathf.Min(oldLength, value) - 1));
					}
				}
			}
		}
	}

	public ReadOnlyArray<Vector2> getPositions() {
		return vertexPositions == null ? null : new ReadOnlyArray<Vector2>(vertexPositions);
	}
	
	public Vector2 getPosition(int index) {
		return vertexPositions[index];
	}
	
	/// <summary>
	/// Keeps the caller's array reference, so later direct edits by the caller bypass
	/// calculatePoints.
	/// </summary>
	public void setPositions(Vector2[] positions) {
		vertexPositions = positions;
		vertexPoints = new float[positions.Length];
		calculatePoints();
	}
	
	public void setPosition(Vector2 position, int index) {
		vertexPositions[index] = position;
		// Moving vertex i changes edges i-1 and i. Recalculating from i-1 to the end also shifts
		// every later cumulative point. Index 0 reaches the closing edge because the pass runs to
		// the last edge.
		calculatePoints(index == 0 ? 0 : index - 1);
	}
	
	public void removePosition(int index) {
		if(index < 0 || index >= Count) {
			throw new IndexOutOfRangeException();
		}
		CollHelper.removeAndResize(ref vertexPositions, index);
		// calculatePoints sees the length mismatch, keeps the points before the restart edge, and
		// reallocates the array.
		calculatePoints(index == 0 ? 0 : index - 1);
	}
	
	public ReadOnlyArray<float> getPoints(){
		return vertexPoints == null ? null : new ReadOnlyArray<float>(vertexPoints);
	}
	
	public float getPoint(int index) {
		return vertexPoints[index];
	}
	
	public float getStartPoint(EdgeCollection.Edge edge) {
		// An edge's start point is the previous edge's end point, and 0 for edge 0.
		return edge.index == 0 ? 0 : vertexPoints[edge.index - 1];
	}
	
	public float getEndPoint(EdgeCollection.Edge edge) {
		return vertexPoints[edge.index];
	}
	
	public override Vector3 pointToPosition(float atPoint) {
		atPoint = GameMathHelper.mod(atPoint, getCircumference());
		int index = getEdgeIndexFromPoint(atPoint);
		float previous = index == 0 ? 0 : vertexPoints[index - 1];
		// Linear interpolation along the edge. Example: on the unit square, 1.25 lands on edge 1
		// at fraction 0.25, giving (1,0.25).
		Vector2 diff = (vertexPositions[(index + 1) % vertexPoints.Length] - vertexPositions[index]) * ((atPoint - previous) / (vertexPoints[index] - previous));
		return vertexPositions[index] + diff;
	}
	
	public EdgeCollection.Edge getEdgeFromIndex(int index) {
		if(vertexPositions == null || vertexPositions.Length < 2) {
			throw new InvalidOperationException();
		}
		if(index < 0 || index >= vertexPositions.Length) {
			throw new System.ArgumentOutOfRangeException("index");
		}
		return new EdgeCollection.Edge(vertexPositions[index], vertexPositions[(index + 1) % vertexPositions.Length], index, getEdgeLength(index));
	}
	
	public float getEdgeLength(int index) {
		if(index < 0 || index >= vertexPoints.Length) {
			throw new ArgumentOutOfRangeException("index", "expected number greater or equal than 0 and less than " + vertexPoints.Length + ". got " + index);
		}
		return vertexPoints[index] - (index == 0 ? 0 : vertexPoints[index - 1]);
	}
	
	public int getEdgeIndexFromPoint(float atPoint) {
		if(vertexPoints.Length == 0) {
			throw new InvalidOperationException();
		}
		// On shaped planets, nagative edge is undefined. Therefore use mod to ensure atPoint >= 0
		atPoint = GameMathHelper.mod(atPoint, getCircumference());
		return getEdgeIndexFromPoint(atPoint, 0, vertexPoints.Length - 1);
	}
	
	// This function performs a binary search for looking up the edge
	private int getEdgeIndexFromPoint(float atPoint, int lowV, int highV) {
		if(lowV < 0) {
			throw new ArgumentException("Bad argument #2: expected a non-negative number, got " + lowV);
		}
		if(highV < lowV || highV >= vertexPoints.Length) {
			throw new ArgumentException("Bad argument #3: expected a number between " + (lowV - 1) + " and " + vertexPoints.Length + ", got " + highV);
		}
		if(lowV == highV) {
			return lowV;
		}
		int median = (lowV + highV) / 2;
		if(vertexPoints[median] == atPoint) {
			return median;
		}
		if(vertexPoints[median] > atPoint) {
			return getEdgeIndexFromPoint(atPoint, lowV, median);
		} else {
			// With two entries left and the lower one below atPoint, the upper index is the
			// answer.
			return median == lowV ? highV : getEdgeIndexFromPoint(atPoint, median + 1, highV);
		}
	}
	
	public float getCircumference() {
		return vertexPoints == null || vertexPoints.Length == 0 ? 0 : vertexPoints.Last();
	}
	
	public override Vector2 getClosestPosition(Vector2 position) {
		// getEdges needs two vertices, so a single vertex is returned directly.
		if(vertexPositions.Length == 0) {
			throw new InvalidOperationException();
		} else if(vertexPositions.Length == 1) {
			return vertexPositions[0];
		}
		return
			CollHelper.convertEnumerable(
				getEdges(),
				(x) => x.getClosestPosition(position)
			).getMin<Vector2>(
				(x) => (position - x).sqrMagnitude
			);
	}
	
	public Vector2 getClosestPosition(Vector2 position, out float distance) {
		if(vertexPositions.Length == 0) {
			throw new InvalidOperationException();
		} else if(vertexPositions.Length == 1) {
			distance = Vector2.Distance(position, vertexPositions[0]);
			return vertexPositions[0];
		}
		Vector2 vec =
			CollHelper.convertEnumerable(
				getEdges(),
				(x) => x.getClosestPosition(position)
			).getMin<Vector2, float>(
				(x) => Vector2.SqrMagnitude(position - x), out distance
			);
		// The minimum was found on squared distance; this converts it back to a real distance.
		distance = Mathf.Sqrt(distance);
		return vec;
	}
	
	public void drawGizmo() {
		// Draws in whatever Gizmos.matrix is current, using local coordinates.
		if(vertexPositions != null && vertexPositions.Length > 1) {
			for(int i = 1; i < vertexPositions.Length; i++) {
				Gizmos.DrawLine(vertexPositions[i - 1], vertexPositions[i]);
			}
			Gizmos.DrawLine(vertexPositions.Last(), vertexPositions[0]);
		}
	}
	
	public IEnumerable<EdgeCollection.Edge> getEdges() {
		// As an iterator, these checks and the lazy recalculation run when enumeration starts, not
		// at the call.
		if(vertexPositions == null) {
			throw new InvalidOperationException("Shape2D has no vertexes");
		}
		if(vertexPositions.Length <= 1) {
			throw new InvalidOperationException("Shape2D has too few vertexes: expected at least 2, had " + vertexPositions.Length);
		}
		if(vertexPoints == null || vertexPoints.Length != vertexPositions.Length) {
			calculatePoints();
		}
		yield return new EdgeCollection.Edge(vertexPositions[0], vertexPositions[1], 0, vertexPoints[0]);
		for(int i = 2; i < vertexPositions.Length; i++) {
			yield return new EdgeCollection.Edge(vertexPositions[i - 1], vertexPositions[i], i - 1, vertexPoints[i - 1] - vertexPoints[i - 2]);
		}
		// The closing edge runs from the last vertex back to vertex 0.
		yield return new EdgeCollection.Edge(vertexPositions.Last(), vertexPositions[0], vertexPositions.Length - 1, vertexPoints.Last() - vertexPoints[vertexPoints.Length - 2]);
	}
	
	/// <summary>
	/// Flattens the mesh by dropping z. The vertex nearest the local origin becomes the center; the
	/// rest are sorted by angle around it, ascending, which is counterclockwise. At least 3
	/// vertices are required so that 2 remain.
	/// </summary>
	public void importMesh(Mesh mesh) {
		// convert Vector3 array to Vector2
		Vector2[] positions = Array.ConvertAll(mesh.vertices, (x) => (Vector2)x);
		
		if(positions.Length == 0) {
			Debug.Log("Found no vertexes in mesh. Ignoring import");
			return;
		}
		if(positions.Length < 3) {
			Debug.Log("Found " + positions.Length + " vertexes in mesh. At least 3 is required to make a shape as the vertex closest to origo will be removed. Ignoring import");
			return;
		}
		
		// Find vertex which is closest to Origo
		int index = 0;
		for(int i = 1; i < positions.Length; i++) {
			if(positions[i].sqrMagnitude < positions[index].sqrMagnitude) {
				index = i;
			}
		}
		Vector2 origoPosition = CollHelper.removeAndResize(ref positions, index);
		
		vertexPositions = positions;
		Func<Vector2, float> getAtan = (x) => Mathf.Atan2(x.y - origoPosition.y, x.x - origoPosition.x);
		// Array.Sort is not stable, so vertices at equal angles end in no set order.
		Array.Sort(vertexPositions, (x, y) => getAtan(x).CompareTo(getAtan(y)));
		
		if(vertexPoints == null || vertexPoints.Length != vertexPositions.Length) {
			vertexPoints = new float[vertexPositions.Length];
		}
		calculatePoints();
	}
	
	/// <summary>
	/// Rebuilds the cumulative lengths from edge startingAt to the end. On a size mismatch it
	/// copies at most startingAt old entries into a new array first. A zero-length edge is logged
	/// and given float.Epsilon as its length.
	/// </summary>
	private void calculatePoints(int startingAt = 0) {
		if(vertexPoints == null) {
			vertexPoints = new float[vertexPositions.Length];
			startingAt = 0;
		} else if(vertexPoints.Length != vertexPositions.Length) {
			float[] array = new float[vertexPositions.Length];
			startingAt = Mathf.Min(startingAt, vertexPoints.Length, vertexPositions.Length);
			for(int i = 0; i < startingAt; i++) {
				array[i] = vertexPoints[i];
			}
			vertexPoints = array;
		}
		for(; startingAt < vertexPositions.Length; startingAt++) {
			float length = Vector2.Distance(vertexPositions[startingAt], vertexPositions[(startingAt + 1 == vertexPositions.Length) ? 0 : (startingAt + 1)]);
			if(length == 0) {
				Debug.LogError("length of edge number " + startingAt + " is zero", this);
				length = float.Epsilon;
			}
			vertexPoints[startingAt] = (startingAt == 0 ? 0 : vertexPoints[startingAt - 1]) + length;
		}
	}
}
