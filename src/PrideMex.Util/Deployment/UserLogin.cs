namespace PrideMex.Util
{
    /// <summary>
    /// Called when the user logs on (true) or off (false).
    /// </summary>
    public delegate void UserLogin(bool userLogon);
}
