/*
 * Wraps a LineRenderer that it adds to a given GameObject, keeping its own copies of the
 * positions, colors and widths so they can be read back, and forwarding the remaining component,
 * renderer and messaging members to the renderer unchanged. Each setter writes both to these
 * copies and to the renderer, while the position, color and width getters read only the copies.
 * Changes made on the renderer directly, without going through the wrapper, are therefore not seen
 * by those getters. Equals and GetHashCode let a wrapper compare equal to, and hash like, the
 * LineRenderer it holds.
 */
using UnityEngine;
using System;

public class LineRendererWrapper {
	/// <summary>
	/// The one renderer every member of the wrapper reads from or forwards to; it is set once, in
	/// the constructor.
	/// </summary>
	private LineRenderer m_lineRenderer;
	private Color m_startColor;
	private Color m_endColor;

	/// <summary>
	/// Both widths read back as 1 until SetWidth or setWidth is called, since the renderer is never
	/// asked for its width.
	/// </summary>
	private float m_startWidth = 1;
	private float m_endWidth = 1;
	private Vector3[] m_positions;

	public LineRendererWrapper (GameObject go) {
		m_lineRenderer = go.AddComponent<LineRenderer>();
		// An empty array, so GetVertexCount returns 0 and GetPositions is empty until
		// SetVertexCount or SetPositions is called.
		m_positions = new Vector3[0];
	}

	//I'm overriding this to handle this if someone checks anything related to a LineRendererWrapper with == in lua, we know we are called if a is of this type
	public override bool Equals(object obj) {
		// Logs on every call, so each equality check shows up in the Unity console.
		Debug.Log ("Equals");
		if (obj == null)
			return false;

		if (obj.GetType () == typeof(LineRendererWrapper)) {
			// Reference comparison: the class defines no == operator, so this is true only when
			// obj is this same wrapper instance.
			return this == (LineRendererWrapper)obj;
		} else if (obj.GetType () == typeof(LineRenderer)) {
			// Lets a wrapper equal the bare LineRenderer it holds, using Unity's object equality
			// on the two renderers.
			return m_lineRenderer == (LineRenderer)obj;
		} else {
			return base.Equals (obj);
		}
	}

	public override int GetHashCode () {
		Debug.Log ("GetHashCode");
		// Takes the renderer's hash, so a wrapper hashes like the renderer that Equals treats as
		// equal to it.
		return m_lineRenderer.GetHashCode ();
	}

	/**
	 * LineRenderer specific methods
	 */
	public void SetPosition (int a_index, Vector3 a_position) {
		// The index must lie inside the stored array, whose size comes from SetVertexCount or
		// SetPositions; for example, after SetVertexCount(3) only 0 to 2 are valid, and any other
		// index throws here before the renderer is touched.
		m_positions [a_index] = a_position;
		m_lineRenderer.SetPosition (a_index, a_position);
	}

	public void SetPositions (params Vector3 [] positions) {
		// Keeps the caller's array itself. Later edits to that array show up in GetPosition and
		// GetPositions but reach the renderer only if the array is passed in again.
		m_positions = positions;
		// The count is set before the loop so that every index the loop writes exists on the
		// renderer.
		m_lineRenderer.SetVertexCount (positions.Length);
		for (int i = 0; i < positions.Length; i++) {
			m_lineRenderer.SetPosition (i, positions[i]);
		}
	}

	public Vector3 GetPosition (int a_index) {
		return m_positions [a_index];
	}

	public System.Collections.ObjectModel.ReadOnlyCollection<Vector3> GetPositions () {
		// The view wraps the array held at the time of the call. SetPositions and SetVertexCount
		// replace that array, so a view taken earlier keeps showing the old positions.
		return Array.AsReadOnly<Vector3> (m_positions);
	}

	public void SetColors (Color a_start, Color a_end) {
		m_lineRenderer.SetColors (a_start, a_end);
		// Colors are stored here because GetStartColor and GetEndColor read them back; until
		// SetColors runs, both return the default Color.
		m_startColor = a_start;
		m_endColor = a_end;
	}

	public Color GetStartColor () {
		return m_startColor;
	}
	
	public Color GetEndColor () {
		return m_endColor;
	}

	public void SetVertexCount (int a_number) {
		// Array.Resize keeps the existing entries up to the new length and fills any new slots
		// with Vector3.zero. For example, growing from 2 to 4 leaves indices 2 and 3 at zero in
		// the stored copy.
		Array.Resize<Vector3> (ref m_positions, a_number);
		m_lineRenderer.SetVertexCount (a_number);
	}

	public int GetVertexCount () {
		// The count comes from the stored array, not from the renderer.
		return m_positions.Length;
	}

	public void SetWidth (float a_start, float a_end) {
		// The assignments inside the argument list update the stored widths and pass those same
		// values to the renderer in one step.
		m_lineRenderer.SetWidth (m_startWidth = a_start, m_endWidth = a_end);
	}

	public void setWidth (float a_width) {
		// Uses one width for both ends, so GetStartWidth and GetEndWidth then return the same
		// value.
		m_lineRenderer.SetWidth(m_startWidth = a_width, m_endWidth = a_width); 
	}

	public float GetStartWidth () {
		return m_startWidth;
	}

	public float GetEndWidth () {
		return m_endWidth;
	}

	public bool useWorldSpace {
		get { return m_lineRenderer.useWorldSpace; }
		set { m_lineRenderer.useWorldSpace = value; }
	}

	/**
	 * REDIRECTION BELOW ===============================
	 */

	public Animation animation {
		// The properties from here down forward to the renderer with no stored copy, so their
		// values always come from the component itself.
		get{ return m_lineRenderer.animation; }
	}

	public AudioSource audio {
		get{ return m_lineRenderer.audio; }
	}

	public Camera camera {
		get{ return m_lineRenderer.camera; }
	}

	public Collider collider {
		get{ return m_lineRenderer.collider; }
	}

	public ConstantForce constantForce {
		get{ return m_lineRenderer.constantForce; }
	}

	public GameObject gameObject {
		// This is the GameObject given to the constructor, since the renderer was added to it
		// there.
		get{ return m_lineRenderer.gameObject; }
	}

	public GUIText guiText {
		get{ return m_lineRenderer.guiText; }
	}

	public GUITexture guiTexture {
		get{ return m_lineRenderer.guiTexture; }
	}

	public HingeJoint hingeJoint {
		get{ return m_lineRenderer.hingeJoint; }
	}

	public Light light {
		get{ return m_lineRenderer.light; }
	}

	public PhotonView photonView {
		// Looked up with GetComponent on each access, so the result is null when the GameObject
		// has no PhotonView.
		get{ return m_lineRenderer.GetComponent<PhotonView> (); }
	}

	public ParticleEmitter particleEmitter {
		get{ return m_lineRenderer.particleEmitter; }
	}

	public ParticleSystem particleSystem {
		get{ return m_lineRenderer.particleSystem; }
	}

	public Renderer renderer {
		get{ return m_lineRenderer.renderer; }
	}

	public Rigidbody rigidbody {
		get{ return m_lineRenderer.rigidbody; }
	}

	public string tag {
		get{ return m_lineRenderer.tag; }
		set{ m_lineRenderer.tag = value; }
	}

	public Transform transform {
		get{ return m_lineRenderer.transform; }
	}

	/**
	 * Rendered related below
	 */

	public HideFlags hideFlags {
		get{ return m_lineRenderer.hideFlags; }
		set{ m_lineRenderer.hideFlags = value; }
	}

	public string name {
		get{ return m_lineRenderer.name; }
		set{ m_lineRenderer.name = value; }
	}

	public Bounds bounds {
		get{ return m_lineRenderer.bounds; }
	}

	public bool castShadows {
		get{ return m_lineRenderer.castShadows; }
		set{ m_lineRenderer.castShadows = value; }
	}

	public bool enabled {
		get{ return m_lineRenderer.enabled; }
		set{ m_lineRenderer.enabled = value; }
	}

	public bool isPartOfStaticBatch {
		get{ return m_lineRenderer.isPartOfStaticBatch; }
	}

	public bool isVisible {
		get{ return m_lineRenderer.isVisible; }
	}

	public int lightmapIndex {
		get{ return m_lineRenderer.lightmapIndex; }
		set{ m_lineRenderer.lightmapIndex = value; }
	}

	public Vector4 lightmapTilingOffset {
		get{ return m_lineRenderer.lightmapTilingOffset; }
		set{ m_lineRenderer.lightmapTilingOffset = value; }
	}

	public Matrix4x4 localToWorldMatrix {
		get{ return m_lineRenderer.localToWorldMatrix; }
	}

	public Material material {
		get{ return m_lineRenderer.material; }
		set{ m_lineRenderer.material = value; }
	}

	public Material[] materials {
		get{ return m_lineRenderer.materials; }
		set{ m_lineRenderer.materials = value; }
	}

	public bool receiveShadows {
		get{ return m_lineRenderer.receiveShadows; }
		set{ m_lineRenderer.receiveShadows = value; }
	}

	public Material sharedMaterial {
		get{ return m_lineRenderer.sharedMaterial; }
		set{ m_lineRenderer.sharedMaterial = value; }
	}

	public Material[] sharedMaterials {
		get{ return m_lineRenderer.sharedMaterials; }
		set{ m_lineRenderer.sharedMaterials = value; }
	}

	public bool useLightProbes {
		get{ return m_lineRenderer.useLightProbes; }
		set{ m_lineRenderer.useLightProbes = value; }
	}

	public void BroadcastMessage ( string methodName ) {
		m_lineRenderer.BroadcastMessage (methodName);
	}

	public void BroadcastMessage ( string methodName, object parameter ) {
		m_lineRenderer.BroadcastMessage (methodName, parameter);
	}

	public void BroadcastMessage ( string methodName, object parameter, SendMessageOptions options ) {
		m_lineRenderer.BroadcastMessage (methodName, parameter, options);
	}

	public void BroadcastMessage ( string methodName, SendMessageOptions options ) {
		m_lineRenderer.BroadcastMessage (methodName, options);
	}

	public bool CompareTag ( string tag ) {
		return m_lineRenderer.CompareTag (tag);
	}

	public Component GetComponent ( Type type ) {
		return m_lineRenderer.GetComponent (type);
	}

	public T GetComponent<T> () where T: Component {
		return m_lineRenderer.GetComponent<T> ();
	}

	public Component GetComponent ( String type ) {
		return m_lineRenderer.GetComponent (type);
	}

	public Component GetComponentInChildren ( Type t ) {
		return m_lineRenderer.GetComponentInChildren (t);
	}

	public T GetComponentInChildren<T> () where T: Component {
		return m_lineRenderer.GetComponentInChildren<T> ();
	}

	public Component[] GetComponents ( Type type ) {
		return m_lineRenderer.GetComponents (type);
	}

	public T[] GetComponents<T> () where T: Component {
		return m_lineRenderer.GetComponents<T> ();
	}

	public Component[] GetComponentsInChildren ( Type t ) {
		return m_lineRenderer.GetComponentsInChildren (t);
	}

	public Component[] GetComponentsInChildren ( Type t, bool includeInactive) {
		return m_lineRenderer.GetComponentsInChildren (t, includeInactive);
	}

	public T[] GetComponentsInChildren<T> () where T: Component {
		return m_lineRenderer.GetComponentsInChildren<T> ();
	}

	public T[] GetComponentsInChildren<T> ( bool includeInactive ) where T: Component {
		return m_lineRenderer.GetComponentsInChildren<T> (includeInactive);
	}

	public void SendMessage ( String methodName ) {
		m_lineRenderer.SendMessage (methodName);
	}

	public void SendMessage ( String methodName, object value ) {
		m_lineRenderer.SendMessage (methodName, value);
	}

	public void SendMessage ( String methodName, object value, SendMessageOptions options ) {
		m_lineRenderer.SendMessage (methodName, value, options);
	}

	public void SendMessage ( String methodName, SendMessageOptions options ) {
		m_lineRenderer.SendMessage (methodName, options);
	}

	public void SendMessageUpwards ( String methodName ) {
		m_lineRenderer.SendMessageUpwards (methodName);
	}

	public void SendMessageUpwards ( String methodName, object value ) {
		m_lineRenderer.SendMessageUpwards (methodName, value);
	}

	public void SendMessageUpwards ( String methodName, object value, SendMessageOptions options ) {
		m_lineRenderer.SendMessageUpwards (methodName, value, options);
	}

	public void SendMessageUpwards ( String methodName, SendMessageOptions options ) {
		m_lineRenderer.SendMessageUpwards (methodName, options);
	}

	public int GetInstanceId () {
		// Returns the renderer's instance ID, not an ID for the wrapper.
		return m_lineRenderer.GetInstanceID ();
	}

	public override string ToString() {
		// Prints as the renderer does, so log output does not show that a wrapper is involved.
		return m_lineRenderer.ToString ();
	}

	public void SetPropertyBlock ( MaterialPropertyBlock properties ) {
		m_lineRenderer.SetPropertyBlock (properties);
	}
}
