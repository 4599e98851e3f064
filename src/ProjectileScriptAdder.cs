using UnityEngine;

/// <summary>
/// A help script used to add properly programed projectile script to an attack or projectile 
/// when requested.
/// </summary>
public class ProjectileScriptAdder : Photon.MonoBehaviour {
    /// <summary>
    /// Add a projectile script to the attack or projectile object.
    /// </summary>
    /// <param name="a_projectileType">The projectile type to be added.</param>
    /// <returns>The projectile which has been added.</returns>
    [RPC]
    public Projectile setProjectileScript(int a_projectileType) {
        Projectile projectile = null;
        switch ((LoadedProjectile.ProjectileTypes) a_projectileType) {
            case LoadedProjectile.ProjectileTypes.Bullet:
                projectile = gameObject.AddComponent<BulletProjectile>();
                break;
            case LoadedProjectile.ProjectileTypes.Line:
                projectile = gameObject.AddComponent<LineProjectile>();
                break;
            case LoadedProjectile.ProjectileTypes.Melee:
                projectile = gameObject.AddComponent<MeleeProjectile>();
                break;
            case LoadedProjectile.ProjectileTypes.Shield:
                projectile = gameObject.AddComponent<ShieldProjectile>();
                break;
            case LoadedProjectile.ProjectileTypes.NotSet:
                Debug.Log("Projectile Type not set for: " + gameObject.name);
                return null;
            default:
                Debug.Log("Projectile Type not implemented: " + a_projectileType);
                return null;
        }
        return projectile;
    }
}
