using UnityEngine;

/// <summary>
/// The Validate view's check: once the castle is loaded, physics runs for validationTime seconds;
/// any piece, point or joint that breaks in that time fails the castle. At the end every piece shows its stress.
/// </summary>
public class ConstructionValidator : GameViewBehaviour, ICastleLoadedHandler
{
	public float validationTime = 5f;

	[HideInInspector]
	public float progressDone;

	private static ConstructionValidator running;
	private float elapsed;

	/// <summary>
	/// Called before a piece, point or joint is destroyed; fails a validation in progress.
	/// </summary>
	public static void MaybeReportInvalid(Transform brokenObject)
	{
		if (running != null)
		{
			Debug.Log("Validation failed: " + brokenObject.name + " broke");
			running.EndValidation(false);
		}
	}

	public void OnCastleLoaded()
	{
		running = this;
		elapsed = 0f;
		progressDone = 0f;
		BroadcastToAllGameObjectsWithInterface<IValidationHandler>((x, y) => x.OnValidationStarted(this));
	}

	void Update()
	{
		if (running != this)
		{
			return;
		}
		elapsed += Time.deltaTime;
		progressDone = Mathf.Clamp01(elapsed / validationTime);
		if (progressDone >= 1f)
		{
			EndValidation(true);
		}
	}

	private void EndValidation(bool successful)
	{
		running = null;
		// The weak points: each remaining piece shows the highest stress its joints took.
		foreach (ConstructionPiece piece in ConstructionPiece.GetAllPieces())
		{
			piece.ShowStressLevel(piece.GetStressLevel());
		}
		BroadcastToAllGameObjectsWithInterface<IValidationHandler>((x, y) => x.OnValidationEnded(this, successful));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (running == this)
		{
			running = null;
		}
	}
}
