using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Writes the account requests to the account server: Int32 ClientPacketTypes.User, Int32 UserPackets request type,
/// the request's strings, '\0'.
/// </summary>
public class UserOutstream
{
    private const int ANSWER_TIMEOUT_MS = 2000;

    private ServerOutstream m_outStream;

    /// <summary>
    /// Creates the writer for the given server stream.
    /// </summary>
    public UserOutstream(ServerOutstream a_outStream)
    {
        m_outStream = a_outStream;
    }

    /// <summary>
    /// Asks to log in; answered with LoginResponse.
    /// </summary>
    public void login(string a_userName, string a_password)
    {
        send(UserPackets.LoginRequest, a_userName, a_password);
    }

    /// <summary>
    /// Asks to create an account; answered with RegisterResponse.
    /// </summary>
    public void register(string a_userName, string a_password, string a_email)
    {
        send(UserPackets.RegisterRequest, a_userName, a_password, a_email);
    }

    /// <summary>
    /// Sends the verification code of the account that is logging in; answered with VerificationResponse.
    /// </summary>
    public void sendVerificationCode(string a_code)
    {
        send(UserPackets.VerificationRequest, a_code);
    }

    /// <summary>
    /// Asks for a new password to be mailed to the account with this e-mail; answered with PassResetResponse.
    /// </summary>
    public void passwordResetRequest(string a_email)
    {
        send(UserPackets.PassResetRequest, a_email);
    }

    /// <summary>
    /// Sets a new password for the logged in user; answered with UpdatePassResponse.
    /// </summary>
    public void updatePassword(string a_userName, string a_password)
    {
        send(UserPackets.UpdatePassRequest, a_userName, a_password);
    }

    /// <summary>
    /// Logs the user out; answered with LogoutResponse.
    /// </summary>
    public void logoutRequest()
    {
        send(UserPackets.LogoutRequest);
    }

    // Sends a request and waits (at most ANSWER_TIMEOUT_MS) for the server's answer, so that it is there for the
    // menus' next frame; a slow answer is still handled when it comes.
    private void send(UserPackets a_type, params string[] a_strings)
    {
        if (!m_outStream.getIsConnected())
        {
            return;
        }
        List<UserResponse> answers = NightNodeServerConnection.getInstream().getUserInstream().getUserResponseList();
        lock (answers)
        {
            int answerCount = answers.Count;
            lock (m_outStream)
            {
                m_outStream.write((int)ClientPacketTypes.User);
                m_outStream.write((int)a_type);
                foreach (string s in a_strings)
                {
                    m_outStream.write(s ?? string.Empty);
                }
                m_outStream.endMessage();
            }
            DateTime end = DateTime.UtcNow.AddMilliseconds(ANSWER_TIMEOUT_MS);
            TimeSpan left;
            while (answers.Count == answerCount && (left = end - DateTime.UtcNow) > TimeSpan.Zero)
            {
                Monitor.Wait(answers, left);
            }
        }
    }
}
