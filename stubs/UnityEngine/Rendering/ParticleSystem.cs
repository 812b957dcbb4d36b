// Unity の ParticleSystem の代役. 粒は出さず, main モジュールの値を持つ.
namespace UnityEngine
{
	public enum ParticleSystemCurveMode { Constant }

	public class ParticleSystem : Component
	{
		bool loop = true;
		float simulationSpeed = 1f;
		readonly MinMaxCurve startLifetime = new MinMaxCurve(5f);

		public MainModule main => new MainModule(this);

		// Unity と同じく, 値を書くと元の ParticleSystem に反映される
		public struct MainModule
		{
			readonly ParticleSystem ps;

			internal MainModule(ParticleSystem ps) { this.ps = ps; }

			public bool loop { get => ps.loop; set => ps.loop = value; }
			public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
			/// <summary>
			/// There is no setter, so a changed MinMaxCurve can't be written back as in Unity.
			/// </summary>
			public MinMaxCurve startLifetime => ps.startLifetime;
		}

		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constant;

			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; }
		}
	}
}
