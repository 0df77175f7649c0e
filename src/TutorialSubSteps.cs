using System.Collections.Generic;

/// <summary>
/// A named group of tutorial steps; BreakAt is the step offset its numbering starts from.
/// </summary>
public class TutorialSubSteps
{
	public List<TutorialStep> SubSteps = new List<TutorialStep>();
	public int BreakAt;
}
