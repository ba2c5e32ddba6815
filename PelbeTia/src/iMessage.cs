namespace LibSQLite
{
    /// <summary>
    /// Short toast shown by the platform project (the Android side implements it and registers it
    /// with DependencyService).
    /// </summary>
    public interface iMessage
    {
        void shortAlert(string message);
    }
}
