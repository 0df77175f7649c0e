// Stand-in for the Unity engine's GUIUtility: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Helpers that change GUI.matrix.</summary>
	public static class GUIUtility
	{
		/// <summary>Scales what is drawn next around the pivot point.</summary>
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			AroundPivot(Quaternion.identity, new Vector3(scale.x, scale.y, 1f), pivotPoint);
		}

		/// <summary>Rotates what is drawn next by angle degrees around the pivot point.</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			AroundPivot(Quaternion.Euler(0f, 0f, angle), new Vector3(1f, 1f, 1f), pivotPoint);
		}

		private static void AroundPivot(Quaternion rotation, Vector3 scale, Vector2 pivotPoint)
		{
			Matrix4x4 toPivot = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0f), rotation, scale);
			Matrix4x4 fromPivot = Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f));
			GUI.matrix = toPivot * fromPivot * GUI.matrix;
		}
	}
}
