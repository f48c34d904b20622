namespace GARDENOR.Framework.Utilities
{
    /// <summary>
    /// One section of a settings file (see SettingsManager). Its public read/write properties are
    /// what is stored; a new section starts with its defaults.
    /// </summary>
    public abstract class SettingsCollection
    {
        protected SettingsCollection()
        {
            SetDefaults();
        }

        public abstract void SetDefaults();
    }
}
