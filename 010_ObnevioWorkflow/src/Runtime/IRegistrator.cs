namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// A registrator determines if the internal database needs an upgrade and performs it.
    /// </summary>
    internal interface IRegistrator
    {
        /// <summary>
        /// Determines if the upgrade is necessary.
        /// </summary>
        /// <returns>Returns true if the database needs upgrading, otherwise returns false.</returns>
        bool NeedsUpgrade();

        /// <summary>
        /// Upgrades the server database.
        /// </summary>
        /// <returns>Returns true if the upgrade succeeds, otherwise returns false.</returns>
        bool Execute();
    }
}
