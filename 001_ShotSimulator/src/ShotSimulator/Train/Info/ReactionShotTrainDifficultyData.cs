namespace ShotSimulator.Train.Info
{ 
	// 反应射击难度数据
	public class ReactionShotTrainDifficultyData : BaseDifficultyData
	{
		/// <summary>
		/// Chance of a far target rather than a near one.
		/// </summary>
		public float farProbability;

		/// <summary>
		/// 近目标距离
		/// </summary>
		public float nearDistance;			

		/// <summary>
		/// 远目标距离
		/// </summary>
		public float farDistance;			
	}
}
