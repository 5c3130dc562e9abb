namespace ApplicationInterfaces.DependencyServices
{
    /// <summary>
    /// Returns the platform adapter typed as object, so callers must cast it to the platform's own
    /// type.
    /// </summary>
    public interface IBluetoothAdapter
    {
        /// <summary>
        /// Gets the adapter.
        /// </summary>
        /// <returns>The adapter.</returns>
        object GetAdapter();
    }
}
