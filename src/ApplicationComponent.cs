/// <summary>
/// Parts of the application that can be shown.
/// </summary>
internal enum ApplicationComponent
{
    /// <summary>
    /// The numeric values may be stored or passed between processes, so keep them fixed.
    /// </summary>
    Configurator = 0,
    Notifier = 1,
    EventViewer = 2,
    DbImporter = 3,
}
