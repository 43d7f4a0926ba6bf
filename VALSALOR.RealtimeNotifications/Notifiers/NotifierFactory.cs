namespace VALSALOR.RealtimeNotifications.Notifiers {
    /// <summary>
    /// A factory class used to create <see cref="INotifier"/> objects
    /// </summary>
    public static class NotifierFactory {
        /// <summary>
        /// Create a <see cref="INotifier"/> of specified type
        /// </summary>
        /// <typeparam name="T">The <see cref="INotifier"/> to create</typeparam>
        public static T CreateNotifier<T>() where T: class, Extensibility.INotifier, new() {
            // The class constraint lets "as" be used here, so a helper result that is not a T
            // comes back as null instead of throwing.
            return DesignPatterns.FactoryPattern<Extensibility.INotifier, T>.CreateInstance() as T;
        }
    }
}
