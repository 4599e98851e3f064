using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LuaInterface;
/**
 * Acts as Factory for Weapon objects from string representations by
 * storing string representations of Weapon names and allow creation on such.
 */

public class WeaponCreator
{

    private List<LoadedWeapon> m_loadedWeapons;
    private readonly string DEFAULT_WEAPON_DIRECTORY;
    private readonly string DEFAULT_NIGHTNODE_WEAPON_DIRECTORY;

    private Dictionary<int, string> m_weapons;
    private Dictionary<string, string> m_weaponLuas;

    //Weapon list for community access. Adding more weapons is a little bit clunky, therfore I excluded it there (and fixed it in the array)
    private string[] m_weaponList = { "ChainGun", "ChainSaw", "Discharger", "FlakCannon", "FlameGun", "GrenadeLauncher", "Hornets", "Kasainami", "NailGun", "PhaseOrb", "PulseRifle", "Shredder" };

    private static WeaponCreator m_instance;
    private WeaponCreator() 
    {
        DEFAULT_WEAPON_DIRECTORY = Application.dataPath + "/Weapons";
        DEFAULT_NIGHTNODE_WEAPON_DIRECTORY = "LuaComponents/Weapons/";
        m_weapons = new Dictionary<int, string>();
        m_weaponLuas = new Dictionary<string, string>();
        m_loadedWeapons = new List<LoadedWeapon>();

        // Built-in weapons load first, so they take the lowest ids, and a local folder with the
        // same name fails the no-overwrite check in saveLuaFileAsString and is skipped.
        loadNightNodeWeapons();
        loadLocalWeapons();

        // The single instance is published only after both load passes have finished.
        m_instance = this;
    }

    public static WeaponCreator getInstance() {
        if (m_instance == null)
            new WeaponCreator();
        return m_instance;
    }

    public List<LoadedWeapon> getLoadedWeaponList()
    {
        return m_loadedWeapons;
    }

    /// <summary>
    /// Returns the names of all available weapons.
    /// </summary>
    /// <returns>the list of weapon names</returns>
    public List<string> getWeaponList()
    {
        List<string> list = new List<string>();

        foreach (String weaponName in m_weapons.Values)
        {
            list.Add(weaponName);
        }
        return list;
    }

    /// <summary>
    /// Returns the name of a weapon registered to this WeaponCreator.
    /// </summary>
    /// <param name="weaponKey">the key of the weapon to return the name of</param>
    /// <returns>the specified weapon's name</returns>
    public String getWeaponName(int weaponKey)
    {
        return m_weapons[weaponKey];
    }


    /// <summary>
    /// Returns the number of weapons registered to this WeaponCreator.
    /// </summary>
    /// <returns>the number of weapons</returns>
    public int getWeaponCount()
    {
        return m_weapons.Count;
    }


    /// <summary>
    /// Returns the name of a randomly determined weapon registered to this WeaponCreator.
    /// </summary>
    /// <returns></returns>
    public String getRandomWeaponName()
    {
        // Random.Range with ints excludes the upper bound, so with 3 weapons it picks key 0, 1 or
        // 2, all of which exist because ids are contiguous.
        return m_weapons == null || m_weapons.Count == 0 ? null : m_weapons[UnityEngine.Random.Range(0, m_weapons.Count)];
    }

    /// <summary>
    /// Returns a randomly selected weapon registered to this WeaponCreator.
    /// <returns>the specified weapon or null if not found</returns>
    /// </summary>
    public Weapon getRandomWeapon()
    {
        return m_weapons == null || m_weapons.Count == 0 ? null : this.getWeapon(UnityEngine.Random.Range(0, m_weapons.Count));
    }

    /// <summary>
    /// Returns the weapon with the specified ID registered to this WeaponCreator.
    /// </summary>
    /// <param name="a_number">the ID of the weapon to return</param>
    /// <returns>the specified weapon or null if not found</returns>
    public Weapon getWeapon(int a_number)
    {
        string weaponName;
        // A missing key leaves weaponName null, which makes this method return null.
        m_weapons.TryGetValue(a_number, out weaponName);
        if (!string.IsNullOrEmpty(weaponName))
        {
            return getWeapon(weaponName);
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Returns the weapon with the specified name registered to this WeaponCreator.
    /// </summary>
    /// <param name="a_name">the name of the weapon to return</param>
    /// <returns>the specified weapon or null if not found</returns>
    public Weapon getWeapon(String a_name)
    {
        // Only the master client creates weapons, and every other client gets null here.
        if(!PhotonNetwork.isMasterClient) return null;

        if(string.IsNullOrEmpty(a_name)) return null;
        LoadedWeapon lw = (LoadedWeapon)LuaVM.getInstance().getNamespaceObject(a_name);

        if (lw == null)
        {
            Debug.Log("Found no weapon interface for weapon \"" + a_name + "\"");
            return null;
        }

        GameObject weaponInstance;

        //You want to play offline? Then I'll happily do. I myself HATE pressing that "Networking Offline" button myself.
        if (PhotonNetwork.offlineMode)
        {
            // Offline, the prefab is instantiated locally, because there is no room to replicate
            // it through.
            weaponInstance = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Weapons/WeaponPrefab"), new Vector3(), new Quaternion());
        }
        else {
            // Online, PhotonNetwork.Instantiate gives the object a network identity so the RPCs
            // below reach the other clients.
            weaponInstance = PhotonNetwork.Instantiate("Prefabs/Weapons/WeaponPrefab", Vector3.zero, new Quaternion(), 0);
        }

        Weapon weapon = this.setWeaponScript(lw.getWeaponType(), weaponInstance);
        if (weapon == null)
        {
            // A weapon whose type is NotSet has no script, so its instantiated object is removed
            // again.
            PhotonNetwork.Destroy(weaponInstance);
        }
        else
        {
            weapon.setLuaFileName(a_name);
            // PhotonTargets.Others excludes this client, which is why the name was also set
            // locally on the line above.
            weapon.photonView.RPC("setLuaFileName", PhotonTargets.Others, a_name);
        }

        return weapon;
    }

    public string getLuaString(string a_name)
    {
        string returnString;
        m_weaponLuas.TryGetValue(a_name, out returnString);
        // A missing entry and an empty string are both treated as not found.
        if (returnString != null && returnString != string.Empty)
        {
            return returnString;
        }
        else
            throw new KeyNotFoundException("Could not find a valid string representation of Lua Weapon \"" + a_name + "\" in the Dictionary, string returned was: \"" + returnString + "\"");
    }

    public LoadedWeapon createWeaponFromString(string a_weaponName, string a_weaponLua)
    {
        LoadedWeapon weapon = new LoadedWeapon(a_weaponName);
        // Overwrite is true, so text already stored under this name is replaced.
        saveLuaString(a_weaponName, true, a_weaponLua);
        // Ids are always assigned as the current count, so the keys stay contiguous from 0; with
        // three weapons the next one gets id 3.
        m_weapons[m_weapons.Count] = a_weaponName;
        // The namespace is registered before the script runs, so the script executes with its
        // LoadedWeapon already bound.
        LuaVM.getInstance().setNamespace(a_weaponName, weapon);
        LuaVM.getInstance().doString(a_weaponLua);
        weapon.loadWeapon();
        return weapon;
    }

    public void loadNightNodeWeapons()
    {
        foreach (string weaponName in m_weaponList)
        {
            LoadedWeapon loadedWeapon = new LoadedWeapon(weaponName, true);
            try
            {
                // If the resource cannot be read, the weapon is skipped before it gets an id or a
                // namespace.
                saveLuaFileAsString(weaponName, false, true);
            }
            catch (ArgumentException ae)
            {
                Debug.Log(ae.Message);
                continue;
            }
            catch (FileNotFoundException fnfe)
            {
                Debug.Log(fnfe.Message);
                continue;
            }
                
            //Save weapon info in the dictionaries.
            m_weapons[m_weapons.Count] = weaponName;
            LuaVM.getInstance().setNamespace(weaponName, loadedWeapon);
            m_loadedWeapons.Add(loadedWeapon);

            try
            {
                //Load the weapon into Lua
                LuaVM.getInstance().doFileFromResources(DEFAULT_NIGHTNODE_WEAPON_DIRECTORY + weaponName + "/" + weaponName);
            }
            catch (LuaScriptException lse)
            {
                Debug.LogError("Error while creating weapon \"" + weaponName + "\"");
                Debug.Log(lse.Message);
                LuaVM.getInstance().rmNamespace(weaponName);
                continue;
            }
            loadedWeapon.loadWeapon();
        }
    }

    public void loadLocalWeapons()
    {
        //Check for Weapons directory existence, create it if necessary
        if (!System.IO.Directory.Exists(DEFAULT_WEAPON_DIRECTORY))
        {
            Debug.Log("Weapons directory not found, skipping weapon generation! (" + DEFAULT_WEAPON_DIRECTORY + ")");
            // The directory is created for later runs, but there is nothing to load from it now.
            System.IO.Directory.CreateDirectory(DEFAULT_WEAPON_DIRECTORY);
            return;
        }

        // Create a weapon for each valid directory
        foreach (String dirString in System.IO.Directory.GetDirectories(DEFAULT_WEAPON_DIRECTORY))
        {
            // Get the actual directory name from the path string
            String[] splitStr = dirString.Split(new char[] { '/', '\\' });
            // The last path segment is the folder name, which must also be the name of the .lua
            // file inside it.
            String dirName = splitStr[splitStr.Length - 1];

            // Is not a valid Weapon folder if it doesn't contain a file of the same name with the Weapon.Extension "lua"
            if (!System.IO.File.Exists(DEFAULT_WEAPON_DIRECTORY + "/" + dirName + "/" + dirName + ".lua"))
            {
                Debug.Log(DEFAULT_WEAPON_DIRECTORY + "/" + dirName + "/" + dirName + ".lua Does not exist!");
                continue;
            }

            LoadedWeapon loadedWeapon = new LoadedWeapon(dirName);
            try
            {
                // Overwrite is false, so a name that already has Lua text throws ArgumentException
                // and the folder is skipped.
                saveLuaFileAsString(dirName, false, false);
            }
            catch (ArgumentException ae)
            {
                Debug.Log(ae.Message);
                continue;
            }

            //Save weapon info in the dictionaries.
            m_weapons[m_weapons.Count] = dirName;
            LuaVM.getInstance().setNamespace(dirName, loadedWeapon);
            m_loadedWeapons.Add(loadedWeapon);

            try
            {
                //Load the weapon into Lua
                LuaVM.getInstance().doFileFromPath(dirString + "/" + dirName + ".lua");
            }
            catch (LuaScriptException lse) {
                Debug.LogError("Error while creating weapon \"" + dirName + "\"");
                Debug.LogException(lse);
                LuaVM.getInstance().rmNamespace(dirName);
                continue;
            }
            loadedWeapon.loadWeapon();
        }
    }

    public void clearWeapons()
    {
        foreach (KeyValuePair<int, string> weapon in m_weapons)
        {
            try
            {
                LuaVM.getInstance().rmNamespace(weapon.Value);
            }
            catch (NullReferenceException)
            {
                Debug.Log("Could not remove Weapon Namespace \"" + weapon.Value + "\" from Lua, this is normal if you exited the application while connected to a server.");
                // The loop stops at the first failure, so any remaining namespaces are not
                // removed; both dictionaries are still reset afterwards.
                break;
            }
        }
        m_weapons = new Dictionary<int, string>();
        m_weaponLuas = new Dictionary<string, string>();
    }

    /// <summary>
    /// Adds the Weapon subclass that matches the type, but only when the object has no Weapon yet;
    /// otherwise it returns the existing one.
    /// </summary>
    public Weapon setWeaponScript(LoadedWeapon.WeaponTypes a_weaponType, GameObject a_weaponGameObject) {
        Weapon weapon = a_weaponGameObject.GetComponent<Weapon>();

        if (weapon == null) {
            switch (a_weaponType) {

                case LoadedWeapon.WeaponTypes.HitScan: {
                    weapon = a_weaponGameObject.AddComponent<HitScanWeapon>();
                }
                break;

                case LoadedWeapon.WeaponTypes.Melee: {
                    weapon = a_weaponGameObject.AddComponent<MeleeWeapon>();
                }
                break;

                case LoadedWeapon.WeaponTypes.Projectile: {
                    weapon = a_weaponGameObject.AddComponent<ProjectileWeapon>();
                     }
                break;

                case LoadedWeapon.WeaponTypes.NotSet:
                default: {
                    Debug.Log("Could not create weapon " + a_weaponGameObject.name + ". It need to set it's weapon type");
                    return null;
                        }
            }

            // Only the master tells the other clients to add the same script, and it sends the
            // type as an int.
            if (weapon != null && PhotonNetwork.isMasterClient) {
                a_weaponGameObject.GetComponent<PhotonView>().RPC("setWeaponScript", PhotonTargets.Others, (int)a_weaponType);
            }
            return weapon;
        }

        Debug.LogError("Cannot add more than one weapon to a gameobject. already has weapon " + weapon.getLuaFileName());
        return weapon;
    }

    private void saveLuaFileAsString(string a_weaponName, bool a_overwrite, bool a_nnWeapon) {
        string checkString;
        m_weaponLuas.TryGetValue(a_weaponName, out checkString);
        // Built-in weapons are always reloaded from resources; local weapons load only when no
        // text is stored yet or overwrite is set.
        if(string.IsNullOrEmpty(checkString) || a_overwrite || a_nnWeapon) {

            if (a_nnWeapon) {
                TextAsset weaponScript = Resources.Load<TextAsset>(DEFAULT_NIGHTNODE_WEAPON_DIRECTORY + a_weaponName + "/" + a_weaponName);
                if (weaponScript != null)
                {
                    m_weaponLuas[a_weaponName] = weaponScript.text;
                }
                else {
                    throw new FileNotFoundException("Could not find a Resource to set as Weapon text! Are you sure the file \"" + a_weaponName + "\" exists in " + DEFAULT_NIGHTNODE_WEAPON_DIRECTORY + a_weaponName + "/" + a_weaponName + "/");
                }
            }
            else {
                m_weaponLuas[a_weaponName] = System.IO.File.ReadAllText(DEFAULT_WEAPON_DIRECTORY + "/" + a_weaponName + "/" + a_weaponName + ".lua");
            }
           
        }
        else 
        {
            // A built-in entry gets its own message, and both cases throw ArgumentException.
            if (LuaVM.getInstance().getNamespaceObject(a_weaponName) is LoadedWeapon && ((LoadedWeapon)LuaVM.getInstance().getNamespaceObject(a_weaponName)).NightNodeComponent) {
                throw new ArgumentException("Weapon key \"" + a_weaponName + "\" could not be added since overwriting of Night Node components is prohibited!");
            }    
            throw new ArgumentException("Weapon key \"" + a_weaponName + "\" already in dictionary and overwriting was prohibited!" );
        }
    }

    private void saveLuaString(string a_directoryName, bool a_overwrite, string a_luaString)
    {
        string checkString;
        m_weaponLuas.TryGetValue(a_directoryName, out checkString);
        // An empty stored string counts as absent and may be replaced even without overwrite.
        if (checkString == null || checkString == string.Empty)
        {
            m_weaponLuas[a_directoryName] = a_luaString;
        }
        else if (a_overwrite)
        {
            m_weaponLuas[a_directoryName] = a_luaString;
        }
        else {
            throw new ArgumentException("Projectile key already in dictionary and overwriting was prohibited!" );
        }

    }
};
