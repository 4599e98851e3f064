/*
 * Keeps a registry of Lua-scripted utilities: one map from 1-based keys to names, another from
 * names to Lua source. The constructor loads the built-in utilities from Resources first, then
 * each folder under the application's data path. For each one it stores the source, registers a
 * key, binds a LoadedUtility into the Lua namespace, runs the script and calls loadUtility. On the
 * master client, getUtility then spawns a prefab and tells other clients which Lua file it uses,
 * and clearUtilities empties both maps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;
using System.IO;

/// <summary>
/// Utility creator.
/// </summary>
public class UtilityCreator {
    /// <summary>
    /// New keys are always Count + 1, so keys run 1..Count with no gaps while entries are only
    /// added; for example, four built-ins take keys 1 to 4 and the first local folder gets 5.
    /// </summary>
    private Dictionary<int,string> m_utilities;
    /// <summary>
    /// Lua source text keyed by utility name; filled by saveLuaFileAsString and saveLuaString, and
    /// read by getLuaString.
    /// </summary>
    private Dictionary<string,string> m_utilityLuas;
    private readonly String DEFAULT_UTILITIES_DIRECTORY;
    private readonly String DEFAULT_NIGHTNODE_UTILITIES_DIRECTORY;
    private static UtilityCreator m_instance;

    /// <summary>
    /// Built-in names; each is both the folder and the file name under the Resources utilities
    /// path.
    /// </summary>
    private string[] m_utilityList= new string[]{
        "Booster",
        "Mines",
        "SatelliteTurret",
        "ShieldUtility"
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="UtilityCreator"/> class.
    /// </summary>
    private UtilityCreator()
    {
        DEFAULT_UTILITIES_DIRECTORY= Application.dataPath + "/Utilities";
        DEFAULT_NIGHTNODE_UTILITIES_DIRECTORY= "LuaComponents/Utilities/";
        m_utilities= new Dictionary<int, string>();
        m_utilityLuas= new Dictionary<string, string>();
        // Built-ins load first, so they get the lowest keys and their source is already stored
        // when a local folder with the same name comes up; that folder is then rejected and
        // skipped.
        loadNightNodeUtilities();
        loadLocalUtilities();

        m_instance= this;
    }

    /// <summary>
    /// Gets the singleton instance of UtilityCreator.
    /// </summary>
    /// <returns>
    /// The instance.
    /// </returns>
    public static UtilityCreator getInstance() {
        // The constructor assigns m_instance, so only the first call builds and loads everything,
        // and later calls reuse that instance.
        return ((m_instance != null) ?
            m_instance : new UtilityCreator());
    }

    /// <summary>
    /// Gets a list of the loaded utilities.
    /// </summary>
    /// <returns>
    /// The utility list.
    /// </returns>
    public List<string> getUtilityList() {
        // Returns a new list, so changing it does not touch the registry.
        List<string> result= new List<string>();
        foreach(string n in m_utilities.Values) {
            result.Add(n);
        }

        return result;
    }

    /// <summary>
    /// Returns the name corresponding to the specified key.
    /// </summary>
    /// <returns>
    /// The utility name.
    /// </returns>
    /// <param name="utilityKey">
    /// Utility key.
    /// </param>
    public string getUtilityName(int utilityKey) {
        // Throws KeyNotFoundException for a key outside 1..Count, unlike getUtility(int), which
        // returns null.
        return m_utilities[ utilityKey ];
    }

    /// <summary>
    /// Amount of utilities.
    /// </summary>
    /// <returns>
    /// The utility count.
    /// </returns>
    public int getUtilityCount() {
        return m_utilities.Count;
    }

    /// <summary>
    /// Gets the random utility name.
    /// </summary>
    /// <returns>
    /// The random utility name.
    /// </returns>
    public string getRandomUtilityName() {
        // The int overload of Random.Range excludes its upper bound, so Count + 1 gives 1..Count
        // inclusive; with three utilities it picks 1, 2 or 3.
        return ( m_utilities == null || m_utilities.Count == 0) ?
            null : m_utilities[ UnityEngine.Random.Range( 1 , m_utilities.Count + 1 ) ];
    }

    /// <summary>
    /// Gets a random utility.
    /// </summary>
    /// <returns>
    /// The random utility.
    /// </returns>
    public Utility getRandomUtility() {
        // Goes through getUtility(int), so it needs the master client and spawns a networked
        // prefab.
        return (m_utilities == null || m_utilities.Count == 0) ?
            null : getUtility(UnityEngine.Random.Range(1, m_utilities.Count + 1));
    }

    /// <summary>
    /// Gets utility by its index.
    /// </summary>
    /// <returns>
    /// The utility.
    /// </returns>
    /// <param name="a_number">
    /// A_number.
    /// </param>
    public Utility getUtility( int a_number ) {
        string utilityName;
        // A missing key leaves utilityName null, which leads to a null return instead of an
        // exception.
        m_utilities.TryGetValue( a_number, out utilityName );
        return ( String.IsNullOrEmpty( utilityName ) ) ? null : getUtility( utilityName );
    }

    /// <summary>
    /// Gets utility by its name.
    /// </summary>
    /// <returns>
    /// The utility.
    /// </returns>
    /// <param name="a_name">
    /// A_name.
    /// </param>
    public Utility getUtility( string a_name ) {
        // Only the master client creates utility objects; other clients get the Lua file name
        // through the RPC below.
        if (!PhotonNetwork.isMasterClient) {
            throw new InvalidOperationException("Cannot get Utility when client");
        }
        if (a_name == null) {
            throw new ArgumentNullException();
        }
        if (a_name.Length == 0) {
            throw new ArgumentException("An empty string is not a valid name for a utility");
        }

        // The namespace object is the LoadedUtility bound while loading; the cast throws
        // InvalidCastException if that namespace holds another type.
        LoadedUtility loadedUtility= (LoadedUtility)LuaVM.getInstance().getNamespaceObject(a_name);

        if ( loadedUtility == null ) {
            Debug.LogError( "Found no utility interface for utility \"" + a_name + "\"" );
            return null;
        }
        GameObject utilityObj;
        // In offline mode there is no Photon room to spawn into, so the prefab is loaded and
        // instantiated locally.
        if (PhotonNetwork.offlineMode) {
            utilityObj= (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Utilities/UtilityPrefab"), Vector3.zero, new Quaternion());
        } else {
            utilityObj= PhotonNetwork.Instantiate("Prefabs/Utilities/UtilityPrefab", Vector3.zero, new Quaternion(), 0);
        }

        Utility script= utilityObj.GetComponent<Utility>();
        if (script == null) {
            Debug.LogError("UtilityPrefab contained no Utility script");
            // Removes the spawned object before returning null, so no object without a script is
            // left behind.
            PhotonNetwork.Destroy(utilityObj);
            return null;
        }
        
        // The local call is needed because PhotonTargets.Others excludes the sender; the RPC makes
        // every other copy use the same Lua file.
        script.setLuaFileName(a_name);
        script.photonView.RPC("setLuaFileName", PhotonTargets.Others, new object[]{a_name});
        return script;
    }

    /// <summary>
    /// Gets the lua string of a utility.
    /// </summary>
    /// <returns>
    /// The lua string.
    /// </returns>
    /// <param name="a_name">
    /// A_name.
    /// </param>
    public string getLuaString( string a_name ) {
        string luaString;
        // A missing name leaves luaString null; both null and empty text lead to the
        // KeyNotFoundException.
        m_utilityLuas.TryGetValue( a_name, out luaString );
        if ( luaString != null && luaString != String.Empty )
            return luaString;
        else
            throw new KeyNotFoundException( "Could not find a valid string representation of Lua Utility \"" + a_name + "\" in the Dictionary, string returned was: \"" + luaString + "\"" );
    }

    public LoadedUtility createUtilityFromString( string a_utilityName, string a_utilityLua ) {
        // Passing overwrite true replaces any stored source of the same name, but a new key is
        // still added, so a reused name ends up under two keys.
        LoadedUtility loadedUtility= new LoadedUtility( a_utilityName );

        saveLuaString( a_utilityName, true, a_utilityLua );
        m_utilities[ m_utilities.Count + 1 ]= a_utilityName;

        // The namespace must be set before the script runs, so that the script can reach its
        // LoadedUtility.
        LuaVM.getInstance().setNamespace( a_utilityName, loadedUtility );
        LuaVM.getInstance().doString( a_utilityLua );
        loadedUtility.loadUtility();
        return loadedUtility;
    }

    /// <summary>
    /// Loads the utility.
    /// </summary>
    public void loadLocalUtilities() {
        // When the folder is missing, it is created for later runs and nothing is loaded now.
        if ( !Directory.Exists( DEFAULT_UTILITIES_DIRECTORY ) ) {
            Debug.Log( "Utilities directory not found, skipping utility generation! (" + DEFAULT_UTILITIES_DIRECTORY + ")" );
            Directory.CreateDirectory( DEFAULT_UTILITIES_DIRECTORY );
            return;
        }

        foreach ( string utilityDir in Directory.GetDirectories( DEFAULT_UTILITIES_DIRECTORY ) ) {
            // Splits on both separators so either path style works; for example,
            // ".../Utilities/Mines" gives "Mines", which is also the expected file name Mines.lua.
            String[] splitDirs= utilityDir.Split( new char[]{ '/', '\\' } );
            String utilityName= splitDirs[ splitDirs.Length - 1 ];

            LoadedUtility loadedUtility= new LoadedUtility( utilityName );

            try {
                // With overwrite false, a name whose source is already stored throws
                // ArgumentException and the folder is skipped.
                saveLuaFileAsString( utilityName, false, false );
            }
            catch(ArgumentException e) {
                Debug.Log( e.Message );
                continue;
            }
            catch ( FileNotFoundException ) {
                Debug.LogError( "Failed to find utility lua file at " + DEFAULT_UTILITIES_DIRECTORY + "/" + utilityName + "/" + utilityName + ".lua");
                continue;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException e) {
                Debug.Log(e);
                continue;
            }

            // The key is registered before the script runs; if the script fails, only the
            // namespace is removed, and the key and stored source stay.
            m_utilities[ m_utilities.Count + 1 ]= utilityName;
            LuaVM.getInstance().setNamespace( utilityName, loadedUtility );
            try {
                LuaVM.getInstance().doFileFromPath( utilityDir + "/" + utilityName + ".lua" );
            }
            catch ( LuaScriptException luaEx ) {
                Debug.Log ("Error while creating Utility \"" + utilityName + "\"");
                Debug.Log( luaEx );
                LuaVM.getInstance().rmNamespace( utilityName );
                continue;
            }
            loadedUtility.loadUtility();
        }
    }

    /// <summary>
    /// Loads the NightNode utilities.
    /// </summary>
    public void loadNightNodeUtilities() {
        foreach (String utilityDirName in m_utilityList) {
            // The true flag marks this as a NightNode component, which saveLuaFileAsString checks
            // when it rejects a duplicate.
            LoadedUtility loadedUtility= new LoadedUtility ( utilityDirName, true );
            try {
                // Built-ins always reload their text from Resources, whatever is already stored.
                saveLuaFileAsString( utilityDirName, false, true );
            }
            catch(ArgumentException e) {
                Debug.LogError( e.Message );
                continue;
            }
            catch ( FileNotFoundException e) {
                Debug.Log( e );
                continue;
            }

            m_utilities[ m_utilities.Count + 1 ]= utilityDirName;

            LuaVM.getInstance().setNamespace(utilityDirName, loadedUtility);
            try {
                // The Resources path has no file extension, matching the one saveLuaFileAsString
                // loads.
                LuaVM.getInstance().doFileFromResources(DEFAULT_NIGHTNODE_UTILITIES_DIRECTORY + utilityDirName + "/" + utilityDirName);
            }
            catch ( LuaScriptException luaEx ) {
                Debug.Log ("Error while creating Utility \"" + utilityDirName + "\"");
                Debug.Log( luaEx );
                LuaVM.getInstance().rmNamespace( utilityDirName );
                continue;
            }
            loadedUtility.loadUtility();
        }
    }

    /// <summary>
    /// Clears the utilities.
    /// </summary>
    public void clearUtilities() {
        // The first NullReferenceException ends the loop, so later namespaces are not tried; both
        // maps are replaced either way.
        foreach ( KeyValuePair<int,string> kvp in m_utilities ) {
            try {
                LuaVM.getInstance().rmNamespace( kvp.Value );
            }
            catch( NullReferenceException ) {
                Debug.Log( "Could not remove Utility Namespace \"" + kvp.Value + "\" from Lua, this is normal if you exited the application while connected to a server." );
                break;
            }
        }
        m_utilities= new Dictionary<int, string>();
        m_utilityLuas= new Dictionary<string, string>();
    }

    private void saveLuaFileAsString( string a_utilityName , bool a_overwrite, bool a_nnUtility ) {

        string result;
        m_utilityLuas.TryGetValue( a_utilityName, out result );
        // Loads when no text is stored, when overwriting is allowed, or for built-ins; any other
        // case throws ArgumentException.
        if ( String.IsNullOrEmpty( result ) || a_overwrite || a_nnUtility ) {
            if ( a_nnUtility ) {
                TextAsset luaText= Resources.Load<TextAsset>( DEFAULT_NIGHTNODE_UTILITIES_DIRECTORY + a_utilityName + "/" + a_utilityName );

                if ( luaText != null )
                    m_utilityLuas[ a_utilityName ]= luaText.text;

                else
                    throw new FileNotFoundException( "Could not find a Resource to set as Utility text! Are you sure the file \"" + a_utilityName + "\" exists in " + DEFAULT_NIGHTNODE_UTILITIES_DIRECTORY + a_utilityName + "/"+ a_utilityName + "/");
            }
            else
                m_utilityLuas[ a_utilityName ]= File.ReadAllText( DEFAULT_UTILITIES_DIRECTORY + "/" + a_utilityName + "/"+ a_utilityName + ".lua" );
        }
        else {
            // Chooses the error message by whether the bound namespace object is a NightNode
            // LoadedUtility.
            if(LuaVM.getInstance().getNamespaceObject(a_utilityName) is LoadedUtility && ((LoadedUtility) LuaVM.getInstance().getNamespaceObject(a_utilityName)).NightNodeComponent)
                throw new ArgumentException( "Utility key \"" + a_utilityName + "\" could not be added since overwriting of Night Node components is prohibited!" );

            else
                throw new ArgumentException( "Utility key \"" + a_utilityName + "\" already in dictionary and overwriting was prohibited!" );
        }
    }

    private void saveLuaString( string a_directoryName , bool a_overwrite, string a_luaString ) {

        string result;
        m_utilityLuas.TryGetValue( a_directoryName, out result );
        // Missing or empty stored text is always replaced; non-empty text is replaced only when
        // a_overwrite is true, and otherwise this throws.
        if ( result == null || result == String.Empty ) {
            m_utilityLuas[ a_directoryName ]= a_luaString;
        }
        else if ( a_overwrite ) {
            m_utilityLuas[ a_directoryName ]= a_luaString;
        }
        else {
            throw new ArgumentException( "Projectile key already in dictionary and overwriting was prohibited!" );
        }
    }
}
