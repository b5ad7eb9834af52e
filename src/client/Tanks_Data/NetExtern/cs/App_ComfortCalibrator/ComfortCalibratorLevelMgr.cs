//the purpose of this class is to return all the names of scenes we need to transition to in the game's progression.


namespace TELDANEX.ComfortCalibrator
{
    public class ComfortCalibratorLevelMgr : LevelMgr
    {
        #region level numbers!!
        /// <summary>
        /// Every scene lookup below returns this one name, so the intro, first, next and any
        /// numbered level all load the same scene.
        /// </summary>
        private const string SCENE = "ComfortCalibrator";
        #endregion

        [Inject]
        public IPlayerManager _playerMgr { get; set; }

        [Inject(SDifficulty.bALLOW_SAVE_ANYWHERE)]
        public ISettingWriter<bool> _allowSave { get; set; }

        [Inject(SGame.bWARN_BEFORE_QUIT_TO_MENU)]
        public ISettingWriter<bool> _warnBeforeQuitToMenu { get; set; }

        /// <summary>
        /// The argument is ignored; for example, GetLevel(5) still returns the single scene.
        /// </summary>
        public override string GetLevel(int l)
        {
            return SCENE;
        }

        public override string introLevel
        {
            get { return SCENE; }
        }

        public override string firstLevel
        {
            get { return SCENE; }
        }

        public override string nextLevel
        {
            get { return SCENE; }
        }

        /// <summary>
        /// -1 is used for both the next and the current level number, as this mode has no numbered
        /// levels.
        /// </summary>
        public override int nextLevelNum
        {
            get { return -1; }
        }

        public override bool endLevel
        {
            // Always reports the level as the last one.
            get { return true; }
        }

        public override int currentLevel
        {
            get { return -1; }
        }

        public override GameMode mode
        {
            get { return GameMode.COMFORT; }
        }

        public override int missions
        {
            get { return 0; }
        }

        public override int maxDifficulty
        {
            get { return 0; }
        }

        /// <summary>
        /// The setter discards any value, so difficulty always reads 0, matching maxDifficulty and
        /// defaultDifficulty.
        /// </summary>
        public override int difficulty
        {
            get { return 0; }
            protected set { }
        }

        public override int defaultDifficulty
        {
            get { return 0; }
        }

        /// <summary>
        /// Runs after injection, so both setting writers are available; building this manager turns
        /// off save-anywhere and the quit-to-menu warning.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            _allowSave.val = false;
            _warnBeforeQuitToMenu.val = false;

        }

        public override int PerksEarned(int levelNanites, int totalNanites)
        {
            return 0;
        }

        /// <summary>
        /// Gives the fixed bounds 1 and 2 whatever the nanite total, while PerksEarned returns 0
        /// for any input.
        /// </summary>
        public override void PerkBounds(int totalNanites, out int prevBound, out int nextBound)
        {
            prevBound = 1;
            nextBound = 2;
        }
    }
}
