namespace Dalravik.Framework.Service
{
    /// <summary>
    /// Creates the services that pages use.
    /// </summary>
    public static class ServiceFactory
    {
        /// <summary>
        /// Creates a new instance of the service that the caller names.
        /// </summary>
        public static T CreateService<T>() where T : new()
        {
            return new T();
        }
    }
}
