/*
 * Runs a loadout menu where two weapon slots and one utility are picked before deploying. Awake
 * looks up a server data source, and the build methods load weapon and utility objects by name
 * through the Lua VM, taking the names from that source or from the local creator lists. They fill
 * the selection grids and clear their rebuild flags. While the screen is shown, Update rebuilds
 * any list whose flag is set and then mirrors the current grid selections into textures, name text
 * and stat bars every frame. canDeploy checks the selections, and setShouldShow toggles the screen
 * with the appear and disappear animations.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadoutScreen : MonoBehaviour {
    [SerializeField, HideInInspector]
    public string appearAnimation;

    [SerializeField, HideInInspector]
    public string disappearAnimation;

    /// <summary>
    /// Starts true so the first shown Update builds the list; setting it true again forces a
    /// rebuild on the next frame the screen is shown.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public bool needsToBuildWeapons = true;

    [System.NonSerialized, HideInInspector]
    public bool needsToBuildUtilities = true;

    public WeaponGrid m_weaponGrid;
    public SingleSelectionGrid m_utilityGrid;

    public Renderer m_primaryWeaponFrontRenderer;
    public Renderer m_primaryWeaponBackRenderer;
    public TextMesh m_primaryWeaponName;
    public NumberBarShader m_primaryWeaponDamage;
    public NumberBarShader m_primaryWeaponFireRate;
    public NumberBarShader m_primaryWeaponRange;
    public NumberBarShader m_primaryWeaponAmmo;

    public Renderer m_secondaryWeaponFrontRenderer;
    public Renderer m_secondaryWeaponBackRenderer;
    public TextMesh m_secondaryWeaponName;
    public NumberBarShader m_secondaryWeaponDamage;
    public NumberBarShader m_secondaryWeaponFireRate;
    public NumberBarShader m_secondaryWeaponRange;
    public NumberBarShader m_secondaryWeaponAmmo;
    
    public Renderer m_utilityFrontRenderer;
    public Renderer m_utilityBackRenderer;
    public TextMesh m_utilityName;
    public TextMeshLineWrapper m_utilityDescription;

    public Button m_deployButton;
    public TextMesh m_instructionText;

    public ParticleSystem m_utilityNotificationParticle;
    public ParticleSystem m_primaryWeaponNotificationParticle;
    public ParticleSystem m_secondaryWeaponNotificationParticle;

    public string textureParamName;
    public AudioClip deploySuccess;
    public AudioClip deployFailure;
    
    /// <summary>
    /// Indexed by the utility grid's SelectedID; the dictionary below maps the same index to the
    /// name it was loaded from, with keys 0..n-1 in load order.
    /// </summary>
    private List<LoadedUtility> m_loadedUtilities = new List<LoadedUtility>();
    /// <summary>
    /// Indexed by weapon grid selections; null until the first build with a non-null name list, and
    /// entries are null where loading failed.
    /// </summary>
    private LoadedWeapon[] m_loadedWeapons;
    private Dictionary<int, string> m_debugDictionaryForUtilities = new Dictionary<int, string>();

    private ServerData m_serverData;
    /// <summary>
    /// False until setShouldShow(true), so Start deactivates the object unless it was asked to show
    /// first.
    /// </summary>
    private bool shouldShow;

    private void Awake() {
        // An InvalidOperationException here is treated as having no server data, which makes both
        // build methods fall back to the local creator lists.
        try {
            m_serverData = ServerData.getInstance();
        }
        catch(System.InvalidOperationException) {
            m_serverData = null;
        }
    }

    private void Start() {
        if(m_instructionText != null) { m_instructionText.text = getInstructions(); }

        if(!shouldShow) {
            gameObject.SetActive(false);
        }
    }

    public void Update() {
        if(shouldShow) {
            // The rebuild runs before the visuals read the selections, so getLeftWeapon and
            // getRightWeapon index the fresh array.
            if(needsToBuildWeapons) { buildWeaponEntryList(); }
            setPrimaryWeaponVisuals(getLeftWeapon());
            setSecondaryWeaponVisuals(getRightWeapon());

            if(needsToBuildUtilities) { buildUtilityEntryList(); }
            setUtilityVisuals(m_utilityFrontRenderer, m_utilityBackRenderer, getUtility());
        }
    }

    public LoadedWeapon getLeftWeapon() {
        // Slot 0 is the left (primary) weapon and slot 1 the right; a selection of -1 means that
        // slot is empty.
        if(m_loadedWeapons == null || m_weaponGrid == null || m_weaponGrid.getSelection(0) == -1) {
            return null;
        }

        return m_loadedWeapons[m_weaponGrid.getSelection(0)];
    }

    public LoadedWeapon getRightWeapon() {
        if(m_loadedWeapons == null || m_weaponGrid == null || m_weaponGrid.getSelection(1) == -1) {
            return null;
        }

        return m_loadedWeapons[m_weaponGrid.getSelection(1)];
    }

    public LoadedUtility getUtility() {
        if(m_loadedUtilities == null || m_utilityGrid == null || !m_utilityGrid.hasASelection()) {
            return null;
        }

        try {
            return m_loadedUtilities[m_utilityGrid.SelectedID];
        }
        catch(KeyNotFoundException) {
            return null;
        }
    }

    public string getUtilityName() {
        if(m_debugDictionaryForUtilities == null || m_utilityGrid == null || !m_utilityGrid.hasASelection()) {
            return null;
        }

        // Returns null when nothing is selected, but an empty string when the selected ID has no
        // name entry.
        try {
            return m_debugDictionaryForUtilities[m_utilityGrid.SelectedID];
        }
        catch(KeyNotFoundException) {
            return string.Empty;
        }
    }

    public bool getShouldShow() { return shouldShow; }

    public void setShouldShow(bool a_status) {
        // Activates the object before the animation plays; hiding does not deactivate it here, it
        // only plays the disappear animation.
        if(a_status) {
            gameObject.SetActive(true);
        }

        // Only a real change of status plays an animation, so repeated calls with the same value
        // do nothing beyond activation.
        if(shouldShow != a_status) {
            if(animation != null) {
                animation.Play(a_status ? appearAnimation : disappearAnimation);
            }

            shouldShow = a_status;
        }
    }

    public void buildWeaponEntryList() {
        // The flag is cleared first, so a null name list is logged once rather than every frame;
        // set it again to retry.
        needsToBuildWeapons = false;
        
        List<string> weapons;
        if(m_serverData != null) {
            weapons = m_serverData.getAvailableWeapons();
        }
        else {
            WeaponCreator creator = WeaponCreator.getInstance();
            weapons = creator.getWeaponList();
        }

        if(weapons == null) {
            Debug.Log("Failed to find weapons");
            return;
        }

        // get the weapons
        m_loadedWeapons = new LoadedWeapon[weapons.Count];
        // Pre-increment from -1 puts the first name at index 0, e.g. three names fill indices 0, 1
        // and 2.
        int i = -1;
        foreach(string s in weapons) {
            // A null result stays null and becomes a "Failed to load" button, but an object of
            // another type throws InvalidCastException.
            m_loadedWeapons[++i] = (LoadedWeapon)LuaVM.getInstance().getNamespaceObject(s);
        }

        // set the ui to match the weapons we got
        if(m_weaponGrid != null) {
            // Sizing the grid first gives one button per array entry, so button index j and grid
            // selections line up with m_loadedWeapons.
            m_weaponGrid.ButtonCount = m_loadedWeapons.Length;
            for(int j = 0; j < m_loadedWeapons.Length; j++) {
                if(m_loadedWeapons[j] == null) {
                    m_weaponGrid.setButtonText(j, "Failed to load " + weapons[j]);
                }
                else {
                    // Textures are set only when both pictures exist; otherwise only the name text
                    // is set.
                    if(m_loadedWeapons[j].UiPicture != null && m_loadedWeapons[j].BgPicture != null) {
                        m_weaponGrid.setButtonTextures(j, new Texture[]{
                            m_loadedWeapons[j].UiPicture, 
                            m_loadedWeapons[j].BgPicture
                        });
                    }
                    m_weaponGrid.setButtonText(j, m_loadedWeapons[j].WeaponName);
                }
            }
        }
    }

    public void buildUtilityEntryList() {
        needsToBuildUtilities = false;

        if(m_serverData != null) {
            List<string> utilities = m_serverData.getAvailableUtilities();
            if(utilities != null) {
                // Clearing happens only for a non-null server list; a null list keeps the previous
                // utilities, and the grid below is still sized to them.
                m_loadedUtilities.Clear();
                m_debugDictionaryForUtilities.Clear();

                // get the utilities
                foreach(string s in utilities) {
                    m_loadedUtilities.Add((LoadedUtility)LuaVM.getInstance().getNamespaceObject(s));
                    // Count is read before the key is added, so keys follow list positions: the
                    // first name gets key 0, the second key 1.
                    m_debugDictionaryForUtilities[m_debugDictionaryForUtilities.Count] = s;
                }
            }
        }
        else {
            UtilityCreator creator = UtilityCreator.getInstance();
            m_loadedUtilities.Clear();
            m_debugDictionaryForUtilities.Clear();
            foreach(string s in creator.getUtilityList()) {
                m_loadedUtilities.Add((LoadedUtility)LuaVM.getInstance().getNamespaceObject(s));
                m_debugDictionaryForUtilities[m_debugDictionaryForUtilities.Count] = s;
            }
        }

        // set the ui to match the utilities we got
        if(m_utilityGrid != null) {
            m_utilityGrid.ButtonCount = m_loadedUtilities.Count;
            for(int i = 0; i < m_loadedUtilities.Count; i++) {
                if(m_loadedUtilities[i] == null) {
                    m_utilityGrid.setButtonText(i, "Failed to load");
                }
                else {
                    // Unlike the weapon buttons, both textures are passed even when either picture
                    // is null.
                    m_utilityGrid.setButtonTextures(i, new Texture[]{
                            m_loadedUtilities[i].UiPicture, 
                            m_loadedUtilities[i].BgPicture
                    });
                    m_utilityGrid.setButtonText(i, m_loadedUtilities[i].UtilityName);
                }
            }
        }
    }

    /// <summary>
    /// A utility is required only if the utility grid has buttons. The number of weapons required
    /// is min(2, ButtonCount): 0 buttons need none, 1 needs one selection, 5 need two. Feedback
    /// effects run only when userFeedback is true.
    /// </summary>
    public bool canDeploy(bool userFeedback) {
        bool canDeploy = true;
        
        // check selections
        if(m_utilityGrid != null && m_utilityGrid.ButtonCount > 0) {
            if(!m_utilityGrid.hasASelection()) {
                if(m_utilityNotificationParticle != null && userFeedback) {
                    m_utilityNotificationParticle.Play(true);
                }

                canDeploy = false;
            }
        }

        if(m_weaponGrid != null) {
            int weaponsAvailable = Mathf.Min(2, m_weaponGrid.ButtonCount);
            if(m_weaponGrid.getNumberOfSelections() < weaponsAvailable) {

                if(userFeedback) {
                    // Each empty slot gets its own particle cue; the secondary cue plays only when
                    // at least two weapons exist.
                    if(m_weaponGrid.getSelection(0) < 0 && m_primaryWeaponNotificationParticle != null) {
                        m_primaryWeaponNotificationParticle.Play(true);
                    }

                    if(weaponsAvailable >= 2 && m_weaponGrid.getSelection(1) < 0 && m_secondaryWeaponNotificationParticle != null) {
                        m_secondaryWeaponNotificationParticle.Play(true);
                    }
                }

                canDeploy = false;
            }
        }

        // should not deploy if it's busy playing something right now
        if(canDeploy && animation != null && animation.isPlaying) {
            // Returning here while the animation is still playing skips the success sound, so a
            // valid but busy screen gives no audio feedback.
            return false;
        }
        
        // play some audio feedback
        if(userFeedback) {
            playSound(canDeploy ? deploySuccess : deployFailure);
        }

        // return the verdict
        return canDeploy;
    }

    public void onLanguageChanged() {
        if(m_instructionText != null) {
            m_instructionText.text = getInstructions();
        }
    }

    private static void setTextMeshText(TextMesh textMesh, string text) {
        if(textMesh != null) {
            // Null or empty text hides the renderer and leaves the old text in the mesh.
            bool enableTextMesh = !string.IsNullOrEmpty(text);

            if(enableTextMesh) {
                textMesh.text = text;
            }

            textMesh.renderer.enabled = enableTextMesh;
        }
    }

    // textmeshlinewrapper shares a bunch of members with textmesh, but has no common parent/interface
    private static void setTextMeshText(TextMeshLineWrapper textMesh, string text) {
        if(textMesh != null) {
            bool enableTextMesh = !string.IsNullOrEmpty(text);

            if(enableTextMesh) {
                textMesh.setText(text);
            }

            textMesh.renderer.enabled = enableTextMesh;
        }
    }

    private void setPrimaryWeaponVisuals(LoadedWeapon weapon) {
        setWeaponVisuals(m_primaryWeaponFrontRenderer, m_primaryWeaponBackRenderer, m_primaryWeaponName, weapon);

        // With no weapon, the textures and name are hidden but the stat bars keep their last
        // values.
        if(weapon != null) {
            setNumberBarValue(m_primaryWeaponDamage, weapon.StatsDamage);
            setNumberBarValue(m_primaryWeaponFireRate, weapon.StatsFireRate);
            setNumberBarValue(m_primaryWeaponRange, weapon.StatsRange);
            setNumberBarValue(m_primaryWeaponAmmo, weapon.StatsAmmo);
        }
    }

    private void setSecondaryWeaponVisuals(LoadedWeapon weapon) {
        setWeaponVisuals(m_secondaryWeaponFrontRenderer, m_secondaryWeaponBackRenderer, m_secondaryWeaponName, weapon);

        if(weapon != null) {
            setNumberBarValue(m_secondaryWeaponDamage, weapon.StatsDamage);
            setNumberBarValue(m_secondaryWeaponFireRate, weapon.StatsFireRate);
            setNumberBarValue(m_secondaryWeaponRange, weapon.StatsRange);
            setNumberBarValue(m_secondaryWeaponAmmo, weapon.StatsAmmo);
        }
    }

    private void setWeaponVisuals(Renderer frontRenderer, Renderer backRenderer, TextMesh nameMesh, LoadedWeapon weapon) {
        setRendererTexture(frontRenderer, weapon == null ? null : weapon.UiPicture);
        setRendererTexture(backRenderer, weapon == null ? null : weapon.BgPicture);

        if(nameMesh != null) {
            // The name is shown only when a weapon exists and its name is non-empty.
            bool enableTextMesh = weapon != null && !string.IsNullOrEmpty(weapon.WeaponName);

            if(enableTextMesh) {
                nameMesh.text = weapon.WeaponName;
            }

            nameMesh.renderer.enabled = enableTextMesh;
        }
    }

    private void setNumberBarValue(NumberBarShader bar, float value) {
        if(bar != null) {
            bar.Number = value;
        }
    }

    private void setUtilityVisuals(Renderer frontRenderer, Renderer backRenderer, LoadedUtility utility) {
        setRendererTexture(frontRenderer, utility == null ? null : utility.UiPicture);
        setRendererTexture(backRenderer, utility == null ? null : utility.BgPicture);
        setTextMeshText(m_utilityName, utility == null ? null : utility.UtilityName);
        setTextMeshText(m_utilityDescription, utility == null ? null : utility.getDescription());
    }

    private void setRendererTexture(Renderer renderer, Texture texture) {
        // The assignment inside the condition enables the renderer only for a non-null texture,
        // and only then is the material texture set.
        if(renderer != null && (renderer.enabled = texture != null)) {
            renderer.material.SetTexture(textureParamName, texture);
        }
    }

    private string getInstructions() {
        try {
            // Fills {0} and {1} of the localized text with the primary and secondary fire
            // bindings; any exception is logged and leaves the instructions empty.
            return string.Format(LanguageManager.Instance.tryGetExpression("gameTip_chooseWeapon", true), 
                                 Options.PrimaryFire.ToString(), Options.SecondaryFire.ToString());
        }
        catch(System.Exception e) {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    private bool playSound(AudioClip clip) {
	    if(clip != null) {
		// Returns true only when both a clip and an AudioSource exist and the clip was played at
		// the sound-effects volume.
		AudioSource source = this.GetComponentFromParent<AudioSource>();
		if(source != null) {
		    source.PlayOneShot(clip, Options.getSfxVolume());
		    return true;
		}
	    }

	    return false;
    }
}
