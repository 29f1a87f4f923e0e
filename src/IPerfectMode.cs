/// <summary>
/// A fever mode that PerfectManager runs: NearMissMode, DestroyObstacleMode or FreezePerfectMode.
/// </summary>
public interface IPerfectMode
{
    void doPerfect();

    void stopPerfect();

    void afterStopPerfect();

    bool canPlayerShoot();

    bool canPlayerBeKilled();
}
