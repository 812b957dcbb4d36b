using UnityEngine;

/// <summary>
///プレイヤー
/// </summary>
public class Aldafen : SingletonMonoBehaviour<Aldafen>
{ 
	public AldafenState State { get { return state; } }
	private AldafenState state = AldafenState.None;

	// プレハブの名前
	[SerializeField] private string[] prefabNameArray;
	[SerializeField] private string[] prefabNameIOSArray;

	// アニメーションした後ホームシーン戻れるように
	private Coroutine coroutine;
	private Animator animator;

	// 見た目切替後に引き継ぐアニメーション状態
	private bool isSleeping;
	private bool isSpeedUp;

	public void Upgrade(AldafenState state, bool isShowEvolution = false)
	{
		// States only advance. A call with an equal or lower state does nothing.
		if (this.state >= state)
		{
			return;
		}
		AldafenState prevState = this.state;
		this.state = state;

		// 既にコールバックが呼ばれていたら実行しない
		this.SafeStopCoroutine(coroutine);
		// A swap still pending from an earlier call is stopped, so only the latest state is
		// applied one frame later.
		coroutine = this.CallWaitForOneFrame(() => 
		{
			// 次に設定するなす
			string nextPrefabName = GetPrefabName(state);

			if (isShowEvolution)
			{
				// 以前のなす
				string prevPrefabName = GetPrefabName(prevState);

				// With the evolution scene, the look is swapped only once the scene calls back.
				EvolutionSceneManager.ShowScene(prevPrefabName, nextPrefabName, () =>
				{
					// 次に設定するなすに替える
					Replace(nextPrefabName);
				});
			}
			else
			{
				Replace(nextPrefabName);
			}

		});
	}

	private void Replace(string prefabName)
	{
		// 見た目切替
		if (transform.childCount > 0)
		{
			// Destroy is deferred to the end of the frame, so the old child still exists while the
			// new one is created.
			Destroy(transform.GetChild(0).gameObject);
		}
		animator = Instantiate(Resources.Load<Animator>(prefabName), transform);
		// The sleep and speed-up states are reapplied to the new animator.
		AnimationSleep(isSleeping);
		AnimationSpeedUp(isSpeedUp);
	}

	/// <summary>
	/// 指定した段階のプレハブの名前を取得する
	/// </summary>
	/// <returns>The prefab name.</returns>
	/// <param name="state">段階</param>
	public string GetPrefabName(AldafenState state)
	{
		// The name is looked up by the state's number and loaded from Resources under AldafenSprites.
		return string.Format("AldafenSprites/{0}", prefabNameArray[(int)state]);
	}

	/// <summary>
	/// 次の進化レベルを返します
	/// </summary>
	public int GetNextEvoluctionLevel()
	{
		switch (state)
		{
			case AldafenState.Default:
				return Const.SkillLockLevelLaser;
			case AldafenState.Laser:
				return Const.SkillLockLevelMachineGun;
			case AldafenState.MachineGun:
				return Const.SkillLockLevelPowerUp;
			case AldafenState.PowerUp:
				return Const.SkillLockLevelCritical;
			case AldafenState.Critical:
				return Const.SkillLockLevelPointUp;
			case AldafenState.PointUp:
				return Const.SkillLockLevelCutter;
		}
		// Any state not listed returns 0.
		return 0;
	}

	/// <summary>
	/// スキル使った時のアニメーション
	/// </summary>
	public void SkillLaser()
	{
	}


	/// <summary>
	/// Skills the machine gun.
	/// </summary>
	public void SkillMachineGun() {
	}

	/// <summary>
	/// Animations .
	/// </summary>
	/// <param name="isEnable">Is enable.</param>
	public void AnimationSleep(bool isEnable) {
	}

	/// <summary>
	/// アニメーションのスピードを変更する
	/// </summary>
	/// <param name="isEnable">有効かどうか</param>
	public void AnimationSpeedUp(bool isEnable) {
	}
}
