// Stand-in for the game's account server (not in this repository): a TCP server on 127.0.0.1 speaking the framing of
// ServerInstream/ServerOutstream (Int32 packet type, payload, '\0') and the User packets of UserOutstream/UserInstream.
// Usage: AccountServer [--port N] [--verify]   (--verify: new accounts need the mailed verification code).
// Mails (verification codes, reset passwords) are printed on standard output.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Accepts TCP clients on the loopback address and serves each on its own background thread. Each
/// message starts with an Int32 packet type. Disconnect gets a status reply and ends the
/// connection. Data requests are read and dropped. User requests are read with the number of
/// strings that request takes, passed to the shared Accounts object, and answered with type,
/// success flag, message and result code, each message ending in '\0'. Unknown packets close the
/// connection, and when serving ends the session is logged out.
/// </summary>
public static class AccountServer
{
    // NightNodeServerConnection.PORT
    const int DEFAULT_PORT = 7450;
    // StatusInstream.IncomingPackages.Disconnect
    const int STATUS_DISCONNECT = 0;

    static Accounts m_accounts;

    public static int Main(string[] a_args)
    {
        int port = DEFAULT_PORT;
        bool verify = false;
        for (int i = 0; i < a_args.Length; i++)
        {
            if (a_args[i] == "--port" && i + 1 < a_args.Length) port = int.Parse(a_args[++i]);
            else if (a_args[i] == "--verify") verify = true;
            else { Console.Error.WriteLine("usage: AccountServer [--port N] [--verify]"); return 2; }
        }
        m_accounts = new Accounts(verify);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Account server listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => serve(client)) { IsBackground = true }.Start();
        }
    }

    static void serve(TcpClient a_client)
    {
        var session = new Accounts.Session();
        try
        {
            using (a_client)
            {
                NetworkStream stream = a_client.GetStream();
                var reader = new BinaryReader(stream);
                var writer = new BinaryWriter(stream);
                while (true)
                {
                    var packet = (ClientPacketTypes)reader.ReadInt32();
                    if (packet == ClientPacketTypes.Disconnect)
                    {
                        writer.Write((int)ServerPacketTypes.Status);
                        writer.Write(STATUS_DISCONNECT);
                        writer.Write('\0');
                        writer.Flush();
                        return;
                    }
                    if (packet == ClientPacketTypes.Data)
                    {
                        // data requests (Int32 type, string name) are not answered
                        reader.ReadInt32();
                        reader.ReadString();
                        endOfMessage(reader);
                        continue;
                    }
                    if (packet != ClientPacketTypes.User) throw new InvalidDataException("unknown packet " + (int)packet);

                    var request = (UserPackets)reader.ReadInt32();
                    string[] args = new string[argumentCount(request)];
                    for (int i = 0; i < args.Length; i++) args[i] = reader.ReadString();
                    endOfMessage(reader);

                    Accounts.Answer answer = m_accounts.handle(session, request, args);
                    writer.Write((int)ServerPacketTypes.User);
                    writer.Write((int)answer.type);
                    writer.Write(answer.succeeded);
                    writer.Write(answer.message);
                    writer.Write(answer.result);
                    writer.Write('\0');
                    writer.Flush();
                }
            }
        }
        catch (Exception e) when (e is IOException || e is InvalidDataException || e is ObjectDisposedException)
        {
            Console.WriteLine("connection closed: " + e.Message);
        }
        finally
        {
            m_accounts.handle(session, UserPackets.LogoutRequest, new string[0]);
        }
    }

    static void endOfMessage(BinaryReader a_reader)
    {
        if (a_reader.ReadChar() != '\0') throw new InvalidDataException("end character mismatch");
    }

    static int argumentCount(UserPackets a_request)
    {
        switch (a_request)
        {
            case UserPackets.LoginRequest: return 2;            // user, password
            case UserPackets.RegisterRequest: return 3;         // user, password, e-mail
            case UserPackets.VerificationRequest: return 1;     // code
            case UserPackets.ActivateKeyRequest: return 1;      // key
            case UserPackets.PassResetRequest: return 1;        // e-mail
            case UserPackets.UpdatePassRequest: return 2;       // user, new password
            case UserPackets.LogoutRequest: return 0;
            default: throw new InvalidDataException("unknown user request " + (int)a_request);
        }
    }
}
