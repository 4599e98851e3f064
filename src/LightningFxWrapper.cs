using UnityEngine;

/*
 * This is a lua wrapper for creating LightningFx objects in the game.
 * With this wrapper it is possible to create lightning effects in lua.
 */
public class LightningFxWrapper
{
    private static LightningFxWrapper m_instance;

    public LightningFxWrapper() { }

    public static LightningFxWrapper getInstance()
    {
        return m_instance ?? (m_instance = new LightningFxWrapper());
    }

    /*
    ** Creates a new LightningFx effect that starts and ends on given
    ** start and end points
    */
    public LightningFx newLightningWithStartEnd(Vector3 a_startPosition, Vector3 a_endPosition)
    {
        LightningFx lightningFx = new GameObject().AddComponent<LightningFx>();
        lightningFx.setStartPosition(a_startPosition);
        lightningFx.setEndPosition(a_endPosition);
        return lightningFx;
    }

    /*
    ** Creates a new LightningFx effect that starts at a given position and
    ** ends at a random point around it
    */
    public LightningFx newLightningWithRandomEndpoint(Vector3 a_startPosition)
    {
        LightningFx lightningFx = new GameObject().AddComponent<LightningFx>();
        lightningFx.setStartPosition(a_startPosition);
        lightningFx.setEndPosition(a_startPosition + Random.onUnitSphere * Random.Range(lightningFx.getMinLength(), lightningFx.getMaxLength()));
        return lightningFx;
    }

    /*
     ** Creates a new LightningFx effect that starts at a given position and
     ** ends at a random point around it, also having custom min
     ** and max lenghts
     */
    public LightningFx newLightningWithRandomEndpointWithLength(Vector3 a_startPosition, float a_minLength, float a_maxLength)
    {
        LightningFx lightningFx = new GameObject().AddComponent<LightningFx>();
        lightningFx.setStartPosition(a_startPosition);
        lightningFx.setEndPosition(a_startPosition + Random.onUnitSphere * Random.Range(a_minLength, a_maxLength));
        return lightningFx;
    }

    /*
    ** Creates a new LightningFx effect that has a random direction for the lightning with 
    ** a normal affecting the current direction of the lightning.
    */
    public LightningFx newLightningFromNormal(Vector3 a_startPosition, Vector3 a_normal)
    {
        LightningFx lightningFx = new GameObject().AddComponent<LightningFx>();
        lightningFx.setStartPosition(a_startPosition);
        lightningFx.setEndPosition(a_startPosition + (Random.onUnitSphere + a_normal.normalized * 2.0f).normalized * Random.Range(lightningFx.getMinLength(), lightningFx.getMaxLength()));
        return lightningFx;
    }

    /*
   ** Creates a new LightningFx effect that has a random direction for the lightning with 
   ** a normal affecting the current direction of the lightning. Has custom min and max lenghts
   */
    public LightningFx newLightningFromNormalWithLength(Vector3 a_startPosition, Vector3 a_normal, float a_minLength, float a_maxLength)
    {
        LightningFx lightningFx = new GameObject().AddComponent<LightningFx>();
        lightningFx.setStartPosition(a_startPosition);
        lightningFx.setEndPosition(a_startPosition + (Random.onUnitSphere + a_normal.normalized * 2.0f).normalized * Random.Range(a_minLength, a_maxLength));
        return lightningFx;
    }
}
