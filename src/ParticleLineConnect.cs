using UnityEngine;

/// <summary>
/// This script is responsible for rendering a connected line to the particles
/// of a particle system. As is, it requires the use of a LineRenderer component
/// that will render the line and it should be set to "world space". The particles
/// will be sorted by remaining lifetime and the line will be rendered from the emitter
/// position to the remaining particle-position with the least lifetime.
/// </summary>
[ExecuteInEditMode]
public class ParticleLineConnect : MonoBehaviour
{
	// particles to connect with a line
	public ParticleSystem m_particlesToLine;

	// determine, which particles are connected in which order
	public ParticleSort m_orderSorter;
	public enum ParticleSort : int
	{
		remainingLife,
		positionX,
		positionY,
		positionZ,
		distanceFromEmitter,
	}

	// object to render the line
	private LineRenderer m_lineRenderer;

	// determine, whether to start from the emitter position or from the first particle position
	public bool m_lineFromEmitter = true;

	// should the position be interpolated according to lifetimes of the two last particles
	public bool m_interpolateEnd = true;

	private void Update()
	{
		// try to get lineRenderer
		if( m_lineRenderer == null )
		{
			// find or add lineRenderer
			m_lineRenderer = ComponentExtender.GetOrAddComponent<LineRenderer>( this );
		}

		// check if particle system exists and if there are enough particles
		if( m_particlesToLine == null || m_particlesToLine.particleCount <= ( m_lineFromEmitter ? 0 : 1 ) )
		{
			// hide line
			m_lineRenderer.enabled = false;
		}
		else
		{
			// particle system manipulation is only allowed at Update and FixedUpdate and LateUpdate
			try
			{
				// set rendering mode depending on simulation mode of the particle system
				m_lineRenderer.useWorldSpace = m_particlesToLine.simulationSpace == ParticleSystemSimulationSpace.World;
			}
			catch( MissingComponentException )
			{
				// make sure we retry to get the lineRenderer component in the next Update
				m_lineRenderer = null;

				// exit update function
				return;
			}

			// get particles
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_particlesToLine.particleCount];
			m_particlesToLine.GetParticles( particles );

			// sort particles by position and remaining lifetime
			sort( particles );

			// determine number of settable vertices depending on start mode
			Vector3[] vertices;
			if( m_lineFromEmitter )
			{
				// create array of vertices for all particles plus emitter
				vertices = new Vector3[ particles.Length + 1 ];

				// set emitter position
				vertices[0] = m_lineRenderer.useWorldSpace ? transform.position : Vector3.zero;

				// set particle positions
				insertVertices( vertices, 1, particles );
			}
			else
			{
				// create array of vertices for all particles
				vertices = new Vector3[ particles.Length ];

				// set particle positions
				insertVertices( vertices, 0, particles );
			}

			// interpolate last position if wanted
			if( m_interpolateEnd && particles.Length >= 2 )
			{
				// find two last particles
				float last = particles[particles.Length - 1].lifetime;
				float beforeLast = particles[particles.Length - 2].lifetime;

				// set last vertex
				vertices[vertices.Length - 1] = Vector3.Lerp( vertices[vertices.Length - 2], vertices[vertices.Length - 1], Mathf.Clamp01( last / ( beforeLast - last ) ) );
			}

			// set vertices
			setVertices( vertices );

			// show line
			m_lineRenderer.enabled = true;
		}
	}






	private static void insertVertices( Vector3[] vertices, int startTo, ParticleSystem.Particle[] particles )
	{
		// check validity
		if( startTo < 0 || startTo + particles.Length > vertices.Length )
			throw new System.ArgumentException();

		// iterate over array
		for( int i = 0; i < particles.Length; i++ )
		{
			// insert my particle position to vertex array
			vertices[startTo + i] = particles[i].position;
		}
	}

	private void setVertices( Vector3[] vertices )
	{
		// set vertex count
		m_lineRenderer.SetVertexCount( vertices.Length );

		// iterate over vertices
		for( int i = 0; i < vertices.Length; i++ )
		{
			// set (local) vertex positions
			m_lineRenderer.SetPosition( i, vertices[i] );
		}
	}



	private void sort( ParticleSystem.Particle[] particles )
	{
		// sort by caroful selection of comparer
		switch( m_orderSorter )
		{
			// sort descending by remaining lifeTime
			case ParticleSort.remainingLife:
				insertSort( particles, compareRemainingLife );
				break;
			// sort ascending by positions
			case ParticleSort.positionX:
				System.Array.Sort( particles, comparePositionX );
				break;
			case ParticleSort.positionY:
				System.Array.Sort( particles, comparePositionY );
				break;
			case ParticleSort.positionZ:
				System.Array.Sort( particles, comparePositionZ );
				break;
			case ParticleSort.distanceFromEmitter:
				System.Array.Sort( particles, compareDistance );
				break;
			default:
				throw new System.NotImplementedException();
		}
	}

	// transform comparison to int result with accuracy to three metrics after the comma
	protected int compareRemainingLife( ParticleSystem.Particle p1, ParticleSystem.Particle p2 )
	{ return (int)(1000 * (p1.lifetime-p2.lifetime)); }

	protected int comparePositionX( ParticleSystem.Particle p1, ParticleSystem.Particle p2 )
	{ return (int)(1000 * (p1.position.x-p2.position.x)); }

	protected int comparePositionY( ParticleSystem.Particle p1, ParticleSystem.Particle p2 )
	{ return (int)(1000 * (p1.position.y-p2.position.y)); }

	protected int comparePositionZ( ParticleSystem.Particle p1, ParticleSystem.Particle p2 )
	{ return (int)(1000 * (p1.position.z-p2.position.z)); }
	
	protected int compareDistance( ParticleSystem.Particle p1, ParticleSystem.Particle p2 )
	{ return (int)(1000 * ( (p1.position-transform.position).sqrMagnitude-(p2.position-transform.position).sqrMagnitude) ); }

	// insert sort in order to be faster than QuickSort for sure
	public static void insertSort<T>(T[] array, System.Comparison<T> comparer)
	{
		for( int i = 1; i < array.Length; i++ )
		{
			// choose new element
			T item = array[i];

			// iterate backwards from there
			int j;
			for( j = i-1; j >= 0 && comparer(array[j],item) < 0; j-- )
			{
				// shift element        
				array[j+1] = array[j];
			}

			// insert element
			array[j+1] = item;
		}
	}
}
