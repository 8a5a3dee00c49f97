// Stand-in for Mono: its System.ServiceModel has no MetadataExporter.PolicyVersion, which both
// Program.cs files set. This C# 14 extension property lets those lines compile against Mono's
// assembly and run there. On .NET Framework the framework's own property wins and this goes unused.
namespace System.ServiceModel.Description
{
    internal static class MetadataExporterPolicyVersion
    {
        extension(MetadataExporter exporter)
        {
            // Mono's exporter writes WS-Policy 1.2 only, and BasicHttpBinding endpoints export no
            // policy assertion, so there is nothing to keep.
            public PolicyVersion PolicyVersion { set { } }
        }
    }
}
