/// <summary>
/// What killing one NPC earns: its souls and its score.
/// </summary>
public class EnemyKillInfo {
    public int soul;
    public float score;

    public EnemyKillInfo(int soul, float score){
        this.soul = soul;
        this.score = score;
    }
}
