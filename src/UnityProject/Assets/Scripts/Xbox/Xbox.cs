/*
 * Declares telemetry senders as static methods on one class, in two regions: general session, page
 * and media events, then this title's achievement, stat and gameplay events. Every method carries
 * [Conditional("UNITY_XBOXONE")]. Where that symbol is undefined at the calling code, the call is
 * left out and its argument expressions are never evaluated, so any side effects in them vanish
 * too. Calls are still type-checked in such builds. Conditional methods must return void, so no
 * sender can report a result. Identifiers are strings, ints or Guids passed by ref.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using UnityEngine;

namespace DataPlatform
{
    /// <summary>
    /// Has only static members and no fields, so there is nothing to set up and no order between
    /// calls.
    /// </summary>
    public class Events
    {

        #region Whole Game - Events defined

        /// <summary>
        /// Largest signature: identifiers are strings, and the length, position and duration values
        /// are ulong, named in milliseconds. The two PlaybackIs flags are ints rather than bools,
        /// and BingId is the only ref argument.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendMediaUsage(string AppSessionId, string AppSessionStartDateTime, uint UserIdType, string UserId, string SubscriptionTierType, string SubscriptionTier, string MediaType, string ProviderId, string ProviderMediaId, string ProviderMediaInstanceId, ref Guid BingId, ulong MediaLengthMs, uint MediaControlAction, float PlaybackSpeed, ulong MediaPositionMs, ulong PlaybackDurationMs, string AcquisitionType, string AcquisitionContext, string AcquisitionContextType, string AcquisitionContextId, int PlaybackIsStream, int PlaybackIsTethered, string MarketplaceLocation, string ContentLocale, float TimeZoneOffset, uint ScreenState)
        {
        }
        /// <summary>
        /// The session Guid is passed by ref, so the caller must supply an assigned variable; a
        /// property or a new Guid expression will not compile, even in builds that drop the call.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendPageAction(string UserId, ref Guid PlayerSessionId, int ActionTypeId, int ActionInputMethodId, string Page, string TemplateId, string DestinationPage, string Content)
        {
        }
        /// <summary>
        /// Same user and session pair as SendPageAction, with the referring page and an int page
        /// type added.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendPageView(string UserId, ref Guid PlayerSessionId, string Page, string RefererPage, int PageTypeId, string PageTags, string TemplateId, string Content)
        {
        }
        /// <summary>
        /// Three Guids by ref (session, offer and product), each needing its own assignable
        /// variable at the call site.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendViewOffer(string UserId, ref Guid PlayerSessionId, ref Guid OfferGuid, ref Guid ProductGuid)
        {
        }
        #endregion

        #region Sigtrap - Events defined

        /// <summary>
        /// The only sender with no parameters.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendAchievementUpdate()
        {
        }
        /// <summary>
        /// Every SendE_ sender down to SendE_YoureDoingItWrong takes this user plus ref session
        /// shape, except the four SendE_S_ senders, which add a float.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Ace(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_BeneathTheSurface(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Conduit(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Environmentalist(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_FabricatorGeneral(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_HardCore(string UserId, ref Guid PlayerSessionId)
        {
        }
        /// <summary>
        /// Because dropped calls skip argument evaluation, building the UserId string inline costs
        /// nothing in builds without the symbol.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_HofstadtersLaw(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_IceCold(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Materialist(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Minimalist(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_OneSideOfTheStory(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Pyro(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Ragequit(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_RedBaron(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_RedMist(string UserId, ref Guid PlayerSessionId)
        {
        }
        /// <summary>
        /// ValueToAdd is a float, so an int argument converts implicitly. Above 2^24 some ints
        /// cannot be held exactly, for example 16,777,217 becomes 16,777,216.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_S_Death(string UserId, ref Guid PlayerSessionId, float ValueToAdd)
        {
        }
        /// <summary>
        /// Same signature as SendE_S_Death.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_S_Kills(string UserId, ref Guid PlayerSessionId, float ValueToAdd)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_S_Tkd(string UserId, ref Guid PlayerSessionId, float ValueToAdd)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_S_Wons(string UserId, ref Guid PlayerSessionId, float ValueToAdd)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Servitor(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_SurfaceDetail(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Survivalist(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_TaurineAddict(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Transmechanic(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_Wily(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_WrittenByTheLosers(string UserId, ref Guid PlayerSessionId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendE_YoureDoingItWrong(string UserId, ref Guid PlayerSessionId)
        {
        }
        /// <summary>
        /// The location comes as three floats, so a Vector3 must be split into x, y and z by the
        /// caller. RoundId is a second ref Guid. EnemyWeaponId comes last, after the location.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendEnemyDefeated(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, ref Guid RoundId, int PlayerRoleId, int PlayerWeaponId, int EnemyRoleId, int KillTypeId, float LocationX, float LocationY, float LocationZ, int EnemyWeaponId)
        {
        }
        /// <summary>
        /// Only the user, ref session and one float CompletionPercent.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendGameProgress(string UserId, ref Guid PlayerSessionId, float CompletionPercent)
        {
        }
        /// <summary>
        /// Same parameters as SendMultiplayerRoundStart below, followed by TimeInSeconds and
        /// ExitStatusId. Both take RoundId by ref before SectionId.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendMultiplayerRoundEnd(string UserId, ref Guid RoundId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int MatchTypeId, int DifficultyLevelId, float TimeInSeconds, int ExitStatusId)
        {
        }
        /// <summary>
        /// Passing the same RoundId variable here and to the end sender gives both events one round
        /// identifier.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendMultiplayerRoundStart(string UserId, ref Guid RoundId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int MatchTypeId, int DifficultyLevelId)
        {
        }
        /// <summary>
        /// Same parameters as SendObjectiveStart below, plus a final ExitStatusId.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendObjectiveEnd(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, int ObjectiveId, int ExitStatusId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendObjectiveStart(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, int ObjectiveId)
        {
        }
        /// <summary>
        /// Same prefix as SendEnemyDefeated, but there is no KillTypeId and EnemyWeaponId comes
        /// before the location floats. An int still converts to a float parameter, so a positional
        /// call copied from the other sender can compile with its arguments shifted.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendPlayerDefeated(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, ref Guid RoundId, int PlayerRoleId, int PlayerWeaponId, int EnemyRoleId, int EnemyWeaponId, float LocationX, float LocationY, float LocationZ)
        {
        }
        /// <summary>
        /// Same parameters as SendPlayerSessionStart, plus a final ExitStatusId.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendPlayerSessionEnd(string UserId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, int ExitStatusId)
        {
        }
        /// <summary>
        /// Pause takes only the user, ref session and correlation id; resume adds the mode and
        /// difficulty ids back.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendPlayerSessionPause(string UserId, ref Guid PlayerSessionId, string MultiplayerCorrelationId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendPlayerSessionResume(string UserId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendPlayerSessionStart(string UserId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId)
        {
        }
        /// <summary>
        /// Same prefix as the defeat senders up to PlayerRoleId, then the three location floats.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendPlayerSpawned(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, ref Guid RoundId, int PlayerRoleId, float LocationX, float LocationY, float LocationZ)
        {
        }
        /// <summary>
        /// Same parameters as SendSectionStart below, plus a final ExitStatusId.
        /// </summary>
        [Conditional("UNITY_XBOXONE")]
        public static void SendSectionEnd(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId, int ExitStatusId)
        {
        }
        [Conditional("UNITY_XBOXONE")]
        public static void SendSectionStart(string UserId, int SectionId, ref Guid PlayerSessionId, string MultiplayerCorrelationId, int GameplayModeId, int DifficultyLevelId)
        {
        }

        #endregion
    }
}
