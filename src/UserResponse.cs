/// <summary>
/// An answer to an account request: from the account server, or made by a form for a local error.
/// </summary>
public class UserResponse
{
    private bool m_succeeded;
    private string m_message;
    private int m_result;
    private UserPackets m_type;

    /// <summary>
    /// Creates a response.
    /// </summary>
    /// <param name="a_succeeded">Whether the request succeeded.</param>
    /// <param name="a_message">The message to show the user.</param>
    /// <param name="a_result">The result code (LoginResponse: 4 = verification code needed, 7 = password reset needed, 8 = client outdated).</param>
    /// <param name="a_type">The kind of response.</param>
    public UserResponse(bool a_succeeded, string a_message, int a_result, UserPackets a_type)
    {
        m_succeeded = a_succeeded;
        m_message = a_message;
        m_result = a_result;
        m_type = a_type;
    }

    /// <summary>
    /// Returns the kind of response.
    /// </summary>
    public UserPackets getResponseType()
    {
        return m_type;
    }

    /// <summary>
    /// Returns the message to show the user.
    /// </summary>
    public string getMessage()
    {
        return m_message;
    }

    /// <summary>
    /// Returns the result code.
    /// </summary>
    public int getResult()
    {
        return m_result;
    }

    /// <summary>
    /// Returns whether the request succeeded.
    /// </summary>
    public bool getSucceeded()
    {
        return m_succeeded;
    }
}
