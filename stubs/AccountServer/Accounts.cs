// Stand-in for the account database and rules of the game's account server: accounts in memory, lost on exit.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps accounts in memory, keyed by name without regard to case, and answers each request under a
/// lock on itself, so all connection threads share one dictionary while per-connection state lives
/// in Session. A login to an account with a pending verification code records that account as
/// unverified in the session and answers result 4. A later VerificationRequest on the same session
/// clears the code. A password reset sets a random hex password, prints it and flags the account,
/// so logins answer result 7 until UpdatePassRequest sets a new password. Key activation always
/// fails.
/// </summary>
public class Accounts
{
    public class Account
    {
        public string name, password, email, verificationCode;
        public bool mustChangePassword;
    }

    // what one connection knows: who is logged in, who waits for the verification code
    public class Session
    {
        public Account loggedIn, unverified;
    }

    public struct Answer
    {
        public UserPackets type;
        public bool succeeded;
        public string message;
        public int result;
    }

    // LoginResponse results the game knows (LoginForm.cs)
    const int VERIFICATION_NEEDED = 4, PASSWORD_RESET_NEEDED = 7;

    readonly Dictionary<string, Account> m_byName = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
    readonly bool m_verify;
    readonly Random m_random = new Random();

    public Accounts(bool a_verify)
    {
        m_verify = a_verify;
    }

    public Answer handle(Session a_session, UserPackets a_request, string[] a_args)
    {
        lock (this)
        {
            switch (a_request)
            {
                case UserPackets.LoginRequest: return login(a_session, a_args[0], a_args[1]);
                case UserPackets.RegisterRequest: return register(a_args[0], a_args[1], a_args[2]);
                case UserPackets.VerificationRequest: return verify(a_session, a_args[0]);
                case UserPackets.ActivateKeyRequest:
                    return answer(UserPackets.ActivateKeyResponse, false, "Invalid key!", 1);
                case UserPackets.PassResetRequest: return resetPassword(a_args[0]);
                case UserPackets.UpdatePassRequest: return updatePassword(a_session, a_args[0], a_args[1]);
                default:
                    a_session.loggedIn = null;
                    return answer(UserPackets.LogoutResponse, true, "Logged out.", 0);
            }
        }
    }

    Answer login(Session a_session, string a_name, string a_password)
    {
        Account account;
        if (!m_byName.TryGetValue(a_name, out account))
            return answer(UserPackets.LoginResponse, false, "Unknown user name!", 1);
        if (account.password != a_password)
            return answer(UserPackets.LoginResponse, false, "Wrong password!", 2);
        if (account.verificationCode != null)
        {
            a_session.unverified = account;
            return answer(UserPackets.LoginResponse, false, "Enter the verification code that was mailed to " + account.email + ".", VERIFICATION_NEEDED);
        }
        a_session.loggedIn = account;
        if (account.mustChangePassword)
            return answer(UserPackets.LoginResponse, true, "Your password was reset, choose a new one.", PASSWORD_RESET_NEEDED);
        return answer(UserPackets.LoginResponse, true, "Logged in as " + account.name + ".", 0);
    }

    Answer register(string a_name, string a_password, string a_email)
    {
        if (a_name.Length == 0 || a_password.Length == 0 || a_email.Length == 0)
            return answer(UserPackets.RegisterResponse, false, "All fields must be filled in!", 3);
        if (m_byName.ContainsKey(a_name))
            return answer(UserPackets.RegisterResponse, false, "The user name " + a_name + " is already taken!", 1);
        if (findByEmail(a_email) != null)
            return answer(UserPackets.RegisterResponse, false, "The E-Mail " + a_email + " is already in use!", 2);
        var account = new Account { name = a_name, password = a_password, email = a_email };
        m_byName[a_name] = account;
        Console.WriteLine("registered " + a_name);
        if (!m_verify)
            return answer(UserPackets.RegisterResponse, true, "Account " + a_name + " created! You can log in now.", 0);
        account.verificationCode = m_random.Next(100000, 1000000).ToString();
        mail(a_email, "verification code for " + a_name + ": " + account.verificationCode);
        return answer(UserPackets.RegisterResponse, true, "Account " + a_name + " created! A verification code was mailed to " + a_email + ".", 0);
    }

    Answer verify(Session a_session, string a_code)
    {
        if (a_session.unverified == null)
            return answer(UserPackets.VerificationResponse, false, "No account is waiting for verification!", 1);
        if (a_session.unverified.verificationCode != a_code)
            return answer(UserPackets.VerificationResponse, false, "Wrong verification code!", 2);
        a_session.unverified.verificationCode = null;
        a_session.unverified = null;
        return answer(UserPackets.VerificationResponse, true, "Account verified!", 0);
    }

    Answer resetPassword(string a_email)
    {
        Account account = findByEmail(a_email);
        if (account == null)
            return answer(UserPackets.PassResetResponse, false, "No account uses the E-Mail " + a_email + "!", 1);
        account.password = m_random.Next(10000000, 100000000).ToString("x");
        account.mustChangePassword = true;
        mail(a_email, "new password for " + account.name + ": " + account.password);
        return answer(UserPackets.PassResetResponse, true, "A new password was mailed to " + a_email + ".", 0);
    }

    Answer updatePassword(Session a_session, string a_name, string a_password)
    {
        if (a_session.loggedIn == null || !string.Equals(a_session.loggedIn.name, a_name, StringComparison.OrdinalIgnoreCase))
            return answer(UserPackets.UpdatePassResponse, false, "Not logged in as " + a_name + "!", 1);
        if (a_password.Length == 0)
            return answer(UserPackets.UpdatePassResponse, false, "No password specified!", 2);
        a_session.loggedIn.password = a_password;
        a_session.loggedIn.mustChangePassword = false;
        return answer(UserPackets.UpdatePassResponse, true, "Password updated!", 0);
    }

    Account findByEmail(string a_email)
    {
        foreach (Account account in m_byName.Values)
            if (string.Equals(account.email, a_email, StringComparison.OrdinalIgnoreCase)) return account;
        return null;
    }

    static void mail(string a_to, string a_text)
    {
        Console.WriteLine("mail to " + a_to + ": " + a_text);
    }

    static Answer answer(UserPackets a_type, bool a_succeeded, string a_message, int a_result)
    {
        return new Answer { type = a_type, succeeded = a_succeeded, message = a_message, result = a_result };
    }
}
