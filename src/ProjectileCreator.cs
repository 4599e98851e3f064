using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the Lua projectiles that the weapons and utilities include (built-ins from
/// Resources/LuaComponents/Projectiles, mods from the Projectiles folder beside the game) and creates
/// Projectile objects from them.
/// </summary>
public class ProjectileCreator
{
    private const string DEFAULT_NIGHTNODE_PROJECTILE_DIRECTORY = "LuaComponents/Projectiles/";
    private readonly string DEFAULT_PROJECTILE_DIRECTORY;

    private static ProjectileCreator m_instance;
    private Dictionary<string, string> m_projectileLuas = new Dictionary<string, string>();
    private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

    private ProjectileCreator()
    {
        m_instance = this;
        DEFAULT_PROJECTILE_DIRECTORY = Application.dataPath + "/Projectiles/";

        foreach (LoadedWeapon weapon in WeaponCreator.getInstance().getLoadedWeaponList())
            loadIncludedProjectiles(weapon);
        foreach (string utility in UtilityCreator.getInstance().getUtilityList())
            loadIncludedProjectiles(LuaVM.getInstance().getNamespaceObject(utility) as LoadedLuaComponent);
    }

    /// <summary>
    /// Gets the singleton instance, loading the included projectiles the first time.
    /// </summary>
    public static ProjectileCreator getInstance()
    {
        return m_instance ?? new ProjectileCreator();
    }

    /// <summary>
    /// Gets the names of all loaded projectiles.
    /// </summary>
    public List<string> getProjectileList()
    {
        return new List<string>(m_projectileLuas.Keys);
    }

    /// <summary>
    /// Gets the Lua source of a loaded projectile.
    /// </summary>
    public string getLuaString(string a_name)
    {
        string lua;
        if (!m_projectileLuas.TryGetValue(a_name, out lua) || string.IsNullOrEmpty(lua))
            throw new KeyNotFoundException("Could not find a valid string representation of Lua Projectile \"" + a_name + "\"");
        return lua;
    }

    /// <summary>
    /// Loads a projectile from Lua source, e.g. one the host sent.
    /// </summary>
    public LoadedProjectile createProjectileFromString(string a_luaFileName, string a_lua)
    {
        LoadedProjectile projectile = new LoadedProjectile(a_luaFileName);
        m_projectileLuas[a_luaFileName] = a_lua;
        LuaVM.getInstance().setNamespace(a_luaFileName, projectile);
        LuaVM.getInstance().doString(a_lua);
        projectile.loadProjectile();
        return projectile;
    }

    /// <summary>
    /// Unloads all projectiles (before joining another server).
    /// </summary>
    public void clearProjectiles()
    {
        foreach (string name in m_projectileLuas.Keys)
            LuaVM.getInstance().rmNamespace(name);
        m_projectileLuas.Clear();
        m_textures.Clear();
    }

    /// <summary>
    /// Creates one projectile per view id at a position, owned by a_owner. Called on every client with the same
    /// view ids. Returns null if the projectile is unknown.
    /// </summary>
    public Projectile[] createNewProjectiles(string a_name, Vector2 a_position, int[] a_viewIds, Player a_owner)
    {
        Vector3[] positions = new Vector3[a_viewIds.Length];
        for (int i = 0; i < positions.Length; i++)
            positions[i] = a_position;
        return createNewProjectiles(a_name, positions, a_viewIds, a_owner);
    }

    /// <summary>
    /// Creates one projectile per view id, each at its own position. Returns null if the projectile is unknown.
    /// </summary>
    public Projectile[] createNewProjectiles(string a_name, Vector3[] a_positions, int[] a_viewIds, Player a_owner)
    {
        LoadedProjectile loaded = getLoadedProjectile(a_name);
        if (loaded == null)
            return null;
        Projectile[] projectiles = new Projectile[a_viewIds.Length];
        for (int i = 0; i < projectiles.Length; i++)
            projectiles[i] = createProjectile(loaded, a_positions[i], a_viewIds[i], (int)loaded.getProjectileType(), a_owner);
        return projectiles;
    }

    /// <summary>
    /// Creates a projectile on the master and on every other client (through Main's spawnProjectile).
    /// Returns null if the projectile is unknown.
    /// </summary>
    public Projectile createNewProjectile(string a_name, Vector2 a_position)
    {
        LoadedProjectile loaded = getLoadedProjectile(a_name);
        if (loaded == null)
            return null;
        int viewId = PhotonNetwork.AllocateViewID();
        Main.getInstance().photonView.RPC("spawnProjectile", PhotonTargets.Others, a_name, (Vector3)a_position, viewId, (int)loaded.getProjectileType());
        return createProjectile(loaded, a_position, viewId, (int)loaded.getProjectileType(), null);
    }

    /// <summary>
    /// Creates a projectile of the given projectile type (LoadedProjectile.ProjectileTypes) with a known view id.
    /// </summary>
    public Projectile spawnProjectile(string a_name, Vector3 a_position, int a_viewId, int a_projType)
    {
        LoadedProjectile loaded = getLoadedProjectile(a_name);
        return loaded == null ? null : createProjectile(loaded, a_position, a_viewId, a_projType, null);
    }

    /// <summary>
    /// Creates projectiles of the given projectile type with known view ids, owned by the player of the given view id.
    /// </summary>
    public Projectile[] spawnProjectiles(string a_name, Vector3 a_position, int[] a_viewIds, int a_projType, int a_owningPlayerViewId)
    {
        LoadedProjectile loaded = getLoadedProjectile(a_name);
        if (loaded == null)
            return null;
        PhotonView ownerView = PhotonView.Find(a_owningPlayerViewId);
        Player owner = ownerView == null ? null : ownerView.GetComponent<Player>();
        Projectile[] projectiles = new Projectile[a_viewIds.Length];
        for (int i = 0; i < projectiles.Length; i++)
            projectiles[i] = createProjectile(loaded, a_position, a_viewIds[i], a_projType, owner);
        return projectiles;
    }

    /// <summary>
    /// Gets a texture named by a projectile's script, from its folder.
    /// </summary>
    public Texture getProjectileTexture(Projectile a_projectile, string a_name)
    {
        string projectile = a_projectile.getLuaFileName();
        string key = projectile + "/" + a_name;
        Texture texture;
        if (!m_textures.TryGetValue(key, out texture))
        {
            texture = Resources.Load<Texture2D>(DEFAULT_NIGHTNODE_PROJECTILE_DIRECTORY + projectile + "/" + a_name.Split('.')[0]);
            if (texture == null && File.Exists(DEFAULT_PROJECTILE_DIRECTORY + key))
            {
                Texture2D loaded = new Texture2D(0, 0);
                loaded.LoadImage(File.ReadAllBytes(DEFAULT_PROJECTILE_DIRECTORY + key));
                texture = loaded;
            }
            if (texture == null)
                Debug.Log("Found no texture " + a_name + " for the projectile " + projectile);
            m_textures[key] = texture;
        }
        return texture;
    }

    private Projectile createProjectile(LoadedProjectile a_loaded, Vector3 a_position, int a_viewId, int a_projType, Player a_owner)
    {
        GameObject projectileObject = new GameObject(a_loaded.getLuaFileName());
        projectileObject.transform.position = a_position;
        projectileObject.AddComponent<PhotonView>().viewID = a_viewId;
        Projectile projectile = projectileObject.AddComponent<ProjectileScriptAdder>().setProjectileScript(a_projType);
        if (projectile == null)
        {
            UnityEngine.Object.Destroy(projectileObject);
            return null;
        }
        if (a_owner != null)
            projectile.setOwningPlayer(a_owner);
        projectile.setLuaFileName(a_loaded.getLuaFileName());
        return projectile;
    }

    /// <summary>
    /// The loaded projectile of that name, loading it now if it is not loaded yet; null if there is none.
    /// </summary>
    private LoadedProjectile getLoadedProjectile(string a_name)
    {
        if (string.IsNullOrEmpty(a_name))
            return null;
        if (m_projectileLuas.ContainsKey(a_name))
            return LuaVM.getInstance().getNamespaceObject(a_name) as LoadedProjectile;

        string resource = DEFAULT_NIGHTNODE_PROJECTILE_DIRECTORY + a_name + "/" + a_name;
        string path = DEFAULT_PROJECTILE_DIRECTORY + a_name + "/" + a_name + ".lua";
        TextAsset builtIn = Resources.Load<TextAsset>(resource);
        if (builtIn == null && !File.Exists(path))
        {
            Debug.Log("Found no projectile called " + a_name);
            return null;
        }

        LoadedProjectile projectile = new LoadedProjectile(a_name, builtIn != null);
        m_projectileLuas[a_name] = builtIn != null ? builtIn.text : File.ReadAllText(path);
        LuaVM.getInstance().setNamespace(a_name, projectile);
        try
        {
            if (builtIn != null)
                LuaVM.getInstance().doFileFromResources(resource);
            else
                LuaVM.getInstance().doFileFromPath(path);
        }
        catch (Exception e)
        {
            Debug.LogError("Error while creating projectile \"" + a_name + "\"");
            Debug.LogException(e);
            LuaVM.getInstance().rmNamespace(a_name);
            m_projectileLuas.Remove(a_name);
            return null;
        }
        projectile.loadProjectile();
        loadIncludedProjectiles(projectile);
        return projectile;
    }

    private void loadIncludedProjectiles(LoadedLuaComponent a_component)
    {
        if (a_component != null)
            foreach (string name in a_component.getIncludedProjectiles())
                getLoadedProjectile(name);
    }
}
