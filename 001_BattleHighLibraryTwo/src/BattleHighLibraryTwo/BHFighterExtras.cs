namespace BattleHighLibraryTwo
{
    public class BHFighterExtras
    {
        public int CharIndex; //player character
        public int BossIndex;
        public int SubBossIndex;

        public string[][] WinQuote; //from each character - unique conversations they mention to here
        public string[][] SubBossConversation; //from winner - with sub boss
        public string[][] BossConversation; //from the sub boss - with boss

        public int[][] ChallengeCombos; //combo commands to do
        public string[][] ChallengeComboText; //given when they lose at appropriate boss point
    }

    /// <summary>
    /// The lengths of FlashDataFiles and Dialogue are not tied together here.
    /// </summary>
    public class BHFighterEndingData
    {
        public string[] FlashDataFiles;
        public string[][] Dialogue;
    }
}
