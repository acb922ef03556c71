using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ScratchH6 : BattleTest
{
	readonly ITestOutputHelper output;
	public ScratchH6(ITestOutputHelper o) { output = o; }
	[Fact]
	public void T()
	{
		StartMatch();
		Do("click AutoplayButton");
		Host.Run(5);
		output.WriteLine("btn " + (Find("AutoplayButton") != null) + " local " + GameNetworkManager.instance.isLocalGame + " prog " + GameStateManager.instance.gameInProgress + " tut " + TutorialManager.instance.inTutorial);
		var sw = new System.IO.StringWriter(); var old = System.Console.Out; System.Console.SetOut(sw);
		Do("click AutoplayButton");
		System.Console.SetOut(old);
		output.WriteLine(sw.ToString());
		output.WriteLine("ai " + Human.aiControlled);
	}
}
