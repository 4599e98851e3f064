using UnityEngine;

/// <summary>
/// A button of the 3D menus: a collider under the mouse. Clicking it sends "onClickDown" to every script on its
/// GameObject (this button's own onClickDown included), which tells the listeners with BUTTON_CLICK_EVENT_NAME;
/// while the mouse is over it the listeners get BUTTON_HOVER_EVENT_NAME every frame, and "onHoverEnter" goes to its
/// GameObject when the mouse comes over it. Its content (texts, textures, shader parameters) goes to its children.
/// </summary>
public class Button : MonoBehaviour
{
    /// <summary>
    /// Message sent to the listeners, with the button, when it is clicked.
    /// </summary>
    public const string BUTTON_CLICK_EVENT_NAME = "onButtonClick";
    /// <summary>
    /// Message sent to the listeners, with the button, each frame the mouse is over it.
    /// </summary>
    public const string BUTTON_HOVER_EVENT_NAME = "onButtonHover";
    /// <summary>
    /// Content shader parameter i is set on the content materials as SHADER_PARAMETER_PREFIX + i.
    /// </summary>
    public const string SHADER_PARAMETER_PREFIX = "_param";

    /// <summary>
    /// The objects that get the click and hover messages.
    /// </summary>
    public GameObject[] buttonListeners = new GameObject[0];
    /// <summary>
    /// Played when the button is clicked.
    /// </summary>
    public AudioClip clickSound;
    /// <summary>
    /// Played when the mouse comes over the button (by SelectionButton).
    /// </summary>
    public AudioClip m_hoverSound;

    private bool m_mouseWasOver;

    /// <summary>
    /// The button's position in its grid or popup.
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// Sets the label: the text of the first TextMesh below the button.
    /// </summary>
    public string ContentText
    {
        set { setContentTexts(new string[] { value }); }
    }

    /// <summary>
    /// Checks the mouse, then tells the listeners while the mouse is over the button.
    /// </summary>
    public virtual void Update()
    {
        checkMouseEvents();
        if (mouseIsOver())
        {
            sendToListeners(BUTTON_HOVER_EVENT_NAME);
        }
    }

    /// <summary>
    /// Sends "onHoverEnter" when the mouse comes over the button, and "onClickDown" when it is clicked.
    /// </summary>
    public void checkMouseEvents()
    {
        bool over = mouseIsOver();
        if (over && !m_mouseWasOver)
        {
            gameObject.SendMessage("onHoverEnter", SendMessageOptions.DontRequireReceiver);
        }
        m_mouseWasOver = over;
        if (over && Input.GetKeyDown(KeyCode.Mouse0))
        {
            gameObject.SendMessage("onClickDown", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Whether the mouse ray of the main camera hits the button's collider.
    /// </summary>
    public bool mouseIsOver()
    {
        Collider buttonCollider = collider;
        Camera camera = Camera.main;
        if (buttonCollider == null || !buttonCollider.enabled || camera == null)
        {
            return false;
        }
        RaycastHit hit;
        return buttonCollider.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity);
    }

    /// <summary>
    /// The button was clicked: plays the click sound and tells the listeners.
    /// </summary>
    public virtual void onClickDown()
    {
        playSound(clickSound);
        sendToListeners(BUTTON_CLICK_EVENT_NAME);
    }

    /// <summary>
    /// Adds an object that gets the click and hover messages.
    /// </summary>
    public void addListener(GameObject a_listener)
    {
        if (System.Array.IndexOf(buttonListeners, a_listener) < 0)
        {
            System.Array.Resize(ref buttonListeners, buttonListeners.Length + 1);
            buttonListeners[buttonListeners.Length - 1] = a_listener;
        }
    }

    /// <summary>
    /// Plays a sound at the button with the effects volume.
    /// </summary>
    public void playSound(AudioClip a_clip)
    {
        if (a_clip != null)
        {
            AudioSource.PlayClipAtPoint(a_clip, transform.position, Options.getSfxVolume());
        }
    }

    /// <summary>
    /// Sets the texts of the TextMeshes below the button, in order; null leaves them as they are.
    /// </summary>
    public void setContentTexts(string[] a_texts)
    {
        if (a_texts == null)
        {
            return;
        }
        TextMesh[] textMeshes = GetComponentsInChildren<TextMesh>(true);
        for (int i = 0; i < a_texts.Length && i < textMeshes.Length; i++)
        {
            textMeshes[i].text = a_texts[i] ?? string.Empty;
        }
    }

    /// <summary>
    /// Sets the textures of the content renderers below the button (those without a TextMesh), in order.
    /// </summary>
    public void setContentTextures(Texture[] a_textures)
    {
        if (a_textures == null)
        {
            return;
        }
        Renderer[] renderers = getContentRenderers();
        for (int i = 0; i < a_textures.Length && i < renderers.Length; i++)
        {
            renderers[i].material.mainTexture = a_textures[i];
        }
    }

    /// <summary>
    /// Sets the float shader parameters SHADER_PARAMETER_PREFIX + index on all content renderers below the button.
    /// </summary>
    public void setContentShaderParameters(float[] a_parameters)
    {
        if (a_parameters == null)
        {
            return;
        }
        foreach (Renderer r in getContentRenderers())
        {
            for (int i = 0; i < a_parameters.Length; i++)
            {
                r.material.SetFloat(SHADER_PARAMETER_PREFIX + i, a_parameters[i]);
            }
        }
    }

    private Renderer[] getContentRenderers()
    {
        return System.Array.FindAll(GetComponentsInChildren<Renderer>(true), r => r.GetComponent<TextMesh>() == null);
    }

    private void sendToListeners(string a_message)
    {
        foreach (GameObject listener in buttonListeners)
        {
            if (listener != null)
            {
                listener.BroadcastMessage(a_message, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
