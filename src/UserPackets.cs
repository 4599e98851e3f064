/// <summary>
/// The kinds of account packets exchanged with the account server, written as an Int32 after ClientPacketTypes.User
/// or ServerPacketTypes.User. Requests go to the server, responses come back; the forms also use PassResetRequest and
/// RegisterRequest for messages of their own.
/// </summary>
public enum UserPackets
{
    LoginRequest,
    LoginResponse,
    RegisterRequest,
    RegisterResponse,
    VerificationRequest,
    VerificationResponse,
    ActivateKeyRequest,
    ActivateKeyResponse,
    PassResetRequest,
    PassResetResponse,
    UpdatePassRequest,
    UpdatePassResponse,
    LogoutRequest,
    LogoutResponse,
    /// <summary>The list of access ids of the logged in user: Int32 count, then count Int32s.</summary>
    AccessResponse
}
