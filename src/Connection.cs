using TeamViewer;

/// <summary>
/// Hands the module's meeting host to MeetingService.
/// </summary>
internal sealed class Connection
{
    private readonly MeetingAddInModule mModule;
    public Connection(MeetingAddInModule inModule)
    {
        mModule = inModule;
    }

    public ITvApplication2 App()
    {
        return mModule.GetExternalHost();
    }
}
