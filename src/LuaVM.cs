using UnityEngine;
using System;
using LuaInterface;
using System.Reflection;


/// <summary>
/// Central Lua Virtual Machine class, keeps track of all shared objects and registers all implemented C# interface classes for Lua.
/// </summary>
public class LuaVM
{
    static LuaVM m_instance = null;
    LuaState m_lua = new LuaState();

    private LuaVM()
    {
        // Register ourselves in the static variable for other scripts to access.
        m_instance = this;

        // Register all used interfaces C#->Lua
        registerClassFunctions("Vector2", Vector2Wrapper.getInstance());
        registerClassFunctions("Vector3", Vector3Wrapper.getInstance());
        registerClassFunctions("Quaternion", QuaternionWrapper.getInstance());

        registerClassFunctions("TransformHelper", TransformHelper.getInstance());
        registerClassFunctions("Collection", CollectionWrapper.getInstance());
        registerClassFunctions("Time", TimeWrapper.getInstance());
        registerClassFunctions("Buff", BuffWrapper.getInstance());

        registerClassFunctions("Ray", RayWrapper.getInstance());
        registerClassFunctions("Physics", PhysicsWrapper.getInstance());

        registerClassFunctions("LightningFx", LightningFxWrapper.getInstance());

        registerClassFunctions("GameMathHelper", GameMathHelper.getInstance());
    }

    public static LuaVM getInstance() {
        if (m_instance == null) new LuaVM();
        return m_instance;
    }

    ~LuaVM()
    {
        m_lua.Dispose();
        m_lua = null;
    }

    /// <summary>
    /// Sets a given variable to the Lua VM.
    /// </summary>
    /// <param name="a_name">A name which the variable will be referenced by in Lua</param>
    /// <param name="a_object">The object, which will be available in Lua</param>
    public void setNamespace(string a_name, object a_object) {
        m_lua[a_name] = a_object;
    }

    /// <summary>
    /// Removes a registered object from the Lua VM namespace
    /// </summary>
    /// <param name="a_name">The name by which the object is registered in Lua</param>
    public void rmNamespace(string a_name) {
        m_lua[a_name] = null;
    }

    /// <summary>
    /// Gets an object from the Lua variable name registry
    /// </summary>
    /// <param name="a_name">The name by which the object was registered originally</param>
    /// <returns>The object stored in Lua</returns>
    public object getNamespaceObject(string a_name) {
        try {
            return m_lua[a_name];
        }
        catch (NullReferenceException) {
            UnityEngine.Debug.Log("LuaVM::getNameSpaceObject(\"" + a_name + "\") Could not find namespace object!");
            return null;
        }
    }

    /// <summary>
    /// Opens a Lua file from a given path. Please use doFileFromResources instead, the given default resource path works fine in the browser, while a direct lua file access wouldn't.
    /// </summary>
    /// <param name="a_file"></param>
    public void doFileFromPath(string a_file) {
        if (System.IO.File.Exists(a_file)) {
            m_lua.DoString(System.IO.File.ReadAllText(a_file));
        }
        else {
            Debug.Log("Could not do Lua file from path, file did not exist.");
        }
    }

    /// <summary>
    /// Executes a given Lua file from the Unity resources directory.
    /// </summary>
    /// <param name="a_file">The file in Lua compatible notation (dots seperating the folders instead of slashes)</param>
    public void doFileFromResources(string a_file) {
        m_lua.DoFile(a_file);
    }

    /// <summary>
    /// Registers a given method of a given object/class in the Lua VM.
    /// </summary>
    /// <param name="a_name">The name under which the method will be registered for Lua functions</param>
    /// <param name="a_object">The class or object which the method resides in</param>
    /// <param name="a_method">The method to be registered</param>
    public void registerMethod(string a_name, object a_object, MethodInfo a_method) {
        m_lua.RegisterFunction(a_name, a_object, a_method);
    }

    public void registerClassFunctions(string a_name, object a_object) {
        if (m_lua.GetTable(a_name) == null) {
            m_lua.NewTable(a_name);
        }

        foreach (MethodInfo info in a_object.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
            m_lua.RegisterFunction(a_name + "." + info.Name, a_object, info);
        }
    }
    
    /// <summary>
    /// Rethrows a Lua exception that was encountered
    /// </summary>
    /// <param name="a_functionName">The function which invoked the exception</param>
    /// <param name="a_le">The exception that was encountered</param>
    /// <param name="a_break">Wether or not to stop script execution</param>
    public static void printLuaError(string a_functionName, LuaException a_le, bool a_break = false)
    {
        throw a_le;
    }

    /// <summary>
    /// Runs a String of Lua Code in the VM (don't use, only for testing)
    /// </summary>
    /// <param name="a_string">The cod</param>
    public void doString(string a_string)
    {
        try
        {
            m_lua.DoString(a_string);
        }
        catch (LuaException le)
        {
            printLuaError("LuaVM::doString(" + a_string + ")", le, false);
        }
    }

}
