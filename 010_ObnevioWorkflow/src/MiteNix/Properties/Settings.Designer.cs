namespace MiteNix.Properties
{
    internal sealed class Settings
    {
        public Settings()
        {
        }

        #region SettingsSaving / SettingChanging Event handlers.

        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        #endregion
    }
}
