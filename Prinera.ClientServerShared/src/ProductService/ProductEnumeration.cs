/*
 * Declares the enums shared by client and server for stores, SKUs, features, channel access, media
 * privacy, teams, users, licenses, roles, admin tasks, profiles and app message states. Many
 * members carry a LocalizedDescription that pairs a resource key with the EnumStrings type.
 * Several enums start at 1, so their default value 0 names no member.
 */
using Prinera.ClientServerShared.Properties;
using Prinera.ClientServerShared.Utilities;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Prinera.ClientServerShared.ProductService
{
    /// <summary>
    /// GooglePlayStore is 0x3, which equals PrineraWeb | AppleStore, so a flags test cannot tell
    /// them apart.
    /// </summary>
    [DataContract, Flags]
    public enum StoreType
    {
        [EnumMember]
        PrineraWeb = 0x1,
        [EnumMember]
        AppleStore = 0x2,
        [EnumMember]
        GooglePlayStore = 0x3
    }

    /// <summary>
    /// Only Free is numbered; the rest count on from it, Pro 2 through BusinessMonthly 8, so
    /// inserting a member anywhere but the end renumbers every later one.
    /// </summary>
    public enum ProductSku
    {
        [LocalizedDescription("Free", typeof(EnumStrings))]
        Free = 1,
        [LocalizedDescription("Pro", typeof(EnumStrings))]
        Pro,
        [LocalizedDescription("Business", typeof(EnumStrings))]
        Business,
        [LocalizedDescription("Edu", typeof(EnumStrings))]
        Edu,
        [LocalizedDescription("Enterprise", typeof(EnumStrings))]
        Enterprise,
        /// <summary>
        /// Plus, EnterpriseLimited and BusinessMonthly carry no LocalizedDescription, unlike the
        /// members above.
        /// </summary>
        Plus,
        EnterpriseLimited,
        BusinessMonthly
    }

    /// <summary>
    /// Numbered implicitly from Team = 1, so TrialPurchase is 9.
    /// </summary>
    public enum ProductFeature
    {
        Team = 1,
        Channels,
        IxnelixIntegration,
        EnsembleIntegration,
        MediaPrivacy,
        PurchaseAudit,
        ProductUpgrade,
        ADIntegration,
        TrialPurchase
    }

    /// <summary>
    /// These are plain values 0, 1 and 2 without [Flags], so one value names one level rather than
    /// a combination.
    /// </summary>
    public enum ChannelAccessLevel
    {
        CanView = 0x0,
        CanPublish = 0x1,
        CanManage = 0x2
    }
    /// <summary>
    /// Explicit values 0 to 8 keep each privacy setting's number fixed even if members are
    /// reordered.
    /// </summary>
    public enum MediaPrivacyType
    {
        [LocalizedDescription("Unlisted", typeof(EnumStrings))]
        Unlisted = 0,
        [LocalizedDescription("Public", typeof(EnumStrings))]
        Public = 1,
        [LocalizedDescription("OwnerOnly", typeof(EnumStrings))]
        OwnerOnly = 2,
        [LocalizedDescription("Private", typeof(EnumStrings))]
        Private = 3,
        [LocalizedDescription("MyTeams", typeof(EnumStrings))]
        MyTeams = 4,
        [LocalizedDescription("SelectedTeams", typeof(EnumStrings))]
        SelectedTeams = 5,
        [LocalizedDescription("CompanyEmployeesOnly", typeof(EnumStrings))]
        CompanyEmployeesOnly = 6,
        [LocalizedDescription("TeamAdmins", typeof(EnumStrings))]
        TeamAdmins = 7,
        [LocalizedDescription("AnyoneInADGroup", typeof(EnumStrings))]
        AnyoneInADGroup = 8
    }

    public enum TeamState
    {
        [LocalizedDescription("TeamStateActive", typeof(EnumStrings))]
        Active = 0,
        [LocalizedDescription("TeamStateTrial", typeof(EnumStrings))]
        Trial = 1,
        [LocalizedDescription("TeamStateSuspended", typeof(EnumStrings))]
        Suspended = 2,
    }

    /// <summary>
    /// Standard = 0 makes it the default; Admin follows as 1.
    /// </summary>
    public enum UserType
    {
        Standard = 0,
        Admin
    }

    public enum PrineraLicense
    {
        [LocalizedDescription("Trial", typeof(EnumStrings))]
        Trial = 1,
        [LocalizedDescription("Subsciption", typeof(EnumStrings))]
        Subscription,
        [LocalizedDescription("Perpetual", typeof(EnumStrings))]
        Perpetual
    }

    /// <summary>
    /// Role numbers run 1 to 4 explicitly.
    /// </summary>
    public enum UserRole
    {
        [LocalizedDescription("CloudUser", typeof(EnumStrings))]
        CloudUser = 1,
        [LocalizedDescription("OnPremiseFullUser", typeof(EnumStrings))]
        OnPremiseFullUser = 2,
        [LocalizedDescription("OnPremiseLimitedUser", typeof(EnumStrings))]
        OnPremiseLimitedUser = 3,
        [LocalizedDescription("OnPremiseViewer", typeof(EnumStrings))]
        OnPremiseViewer = 4,
    }

    public enum UserRoleConfigKey
    {
        /// <summary>
        /// This uses the plain System.ComponentModel Description attribute with English text, not a
        /// localized resource key.
        /// </summary>
        [Description ("Maximum number of minutes of recording allowed for Role")]
        MaxRecordingLengthInMinutes = 0,
    };

    public enum AdminManagementTasks
    {
        [LocalizedDescription("MakeEnterpriseAdmin", typeof(EnumStrings))]
        MakeEnterpriseAdmin=0,
        [LocalizedDescription("RemoveEnterpriseAdmin", typeof(EnumStrings))]
        RemoveEnterpriseAdmin=1,
        [LocalizedDescription("MakeTeamAdmin", typeof(EnumStrings))]
        MakeTeamAdmin=2,
        [LocalizedDescription("RemoveTeamAdmin", typeof(EnumStrings))]
        RemoveTeamAdmin=3,
    }

    /// <summary>
    /// No explicit values, so OnCloud is 0 and OnPremise is 1; OnCloud is also the default.
    /// </summary>
    public enum PrineraProfile
    {
        [LocalizedDescription("OnCloud", typeof(EnumStrings))]
        OnCloud,
        [LocalizedDescription("OnPremise", typeof(EnumStrings))]
        OnPremise
    }

    /// <summary>
    /// Values 1 to 5 are explicit; 0 is not a member.
    /// </summary>
    public enum AppMessageStateEnum
    {
        ForgotPassword = 1,
        UserRegistration =2,
        EmailVerification = 3,
        EmailVerificationExpired = 4,
        GodView = 5
    }
}
