/*
 * Describes the deployment a build targets: its application type, its partner, and the names of
 * two libraries.
 */
namespace Prinera.Contracts.Deployment
{
    public enum AppType
    {
        PersonalCapture,
        LectureCaptue
    }

    /// <summary>
    /// Members take implicit values from 0 upward in declaration order, so inserting one shifts
    /// every later value.
    /// </summary>
    public enum PartnerNames
    {
        Prinera,
        Ixnelix,
        Zenralia,
        Ensemble,
        QuareNia,
        Medial,
        Galrotia,
        Arc,
        Sony,
        Fluke,
        NORRELIX,
        Blackboard,
        GlobalScholar,
        Calnelix,
        NorreNia,
        Melnefen,
        Callabex,
        Other,
        SYREVEL,
    }

    public interface IDeploymentSettings
    {
        string ExtensionLibrary { get; }
        string ResourceLibrary { get; }
        AppType ApplicationType { get; }
        PartnerNames Partner { get; }
    }
}
