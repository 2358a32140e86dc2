/*
 * Named states, button commands, difficulty levels and game modes, plus a stage-number constant.
 */
namespace Amoeba
{
    public enum GameMenu { Loading, Playing, Paused, GameOver }
    public enum ButtonCommand { None, AorStart, BorBack }
    public enum Difficulty { Easy, Normal, Hard }
    public enum GameMode {Splitting, Halving, Survive, Grow, SplitAndPopulate }
    /// <summary>
    /// Stage numbers compared with Animations.Stage.
    /// </summary>
    public static class GameStage { public const int PursueAndDestroy = 7; }
}
