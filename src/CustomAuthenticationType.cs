/// <summary>
/// Byte values are sent as the authentication type; None is 255.
/// </summary>
public enum CustomAuthenticationType : byte {
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = 255
}
