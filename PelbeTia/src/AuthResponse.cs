namespace PelbeTia.Models
{
    /// <summary>
    /// Reply of the UDM API authenticate call; MainPage.GetTokenAPI reads the token with Newtonsoft,
    /// so the property name must stay as the JSON field.
    /// </summary>
    public class AuthResponse
    {
        public string token { get; set; }
    }
}
