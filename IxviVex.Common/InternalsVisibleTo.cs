using System.Runtime.CompilerServices;

// The shared classes were compiled into each part before; some are internal (EmailConnectors.OutlookEmailConnector,
// which 001's EmailDraftComposer creates, the comparers, Country's constructor...), so the parts keep seeing them.
[assembly: InternalsVisibleTo("001_IxviVex")]
[assembly: InternalsVisibleTo("002_IxviVex")]
[assembly: InternalsVisibleTo("003_IxviVex")]
[assembly: InternalsVisibleTo("Plugin")]
[assembly: InternalsVisibleTo("005_PrinoLioWeb")]
