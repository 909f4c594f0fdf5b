/*
 * Fills one ranking row with a rank, name and score, writing the two numbers as plain decimal
 * text.
 */
using Quaterex.ProjectM.Core;

/// <summary>
/// One row of the gacha score ranking.
/// </summary>
public class GameActivityScoreRankItemController : UIControllerBase
{
    [AutoBind]
    public UILabel RankLabel;
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel ScoreLabel;

    public void InitRankItem(int rank, string name, int score)
    {
        RankLabel.text = rank.ToString();
        NameLabel.text = name;
        ScoreLabel.text = score.ToString();
    }
}
