// Stand-in for HCIKonstanz.Colibri (network sync for visualisations): the project only names its
// namespace, so this file only declares it.
namespace HCIKonstanz.Colibri
{
    internal static class Colibri { }
}
