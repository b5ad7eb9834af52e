// Catalogue of campaign unlocks (CampaignUnlockMgr), bound as the CAMPAIGN IUnlockablesMgr.
public interface ICampaignUnlockMgr : IUnlockablesMgr { }
