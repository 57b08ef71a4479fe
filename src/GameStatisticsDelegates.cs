/// <summary>
/// Callback signatures for a replay, a restart carrying final statistics, and a statistic
/// increment.
/// </summary>
public delegate void GameReplayed();
public delegate void GameRestarted(int timeLeft, int score, int shots, float accuracy);
public delegate void StatisticIncremented();
