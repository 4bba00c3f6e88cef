using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The holy evolution's messages through ActionManager, the loopback game server and NetworkDispatcher.
public class HolyEvolutionTests : IDisposable
{
	readonly GameServer _server = new GameServer();
	readonly List<XDR.IMessage> _answers = new List<XDR.IMessage>();

	public HolyEvolutionTests()
	{
		new GameObject("ActionManager").AddComponent<ActionManager>()._serverUrl = _server.url + "player1";
		NetworkDispatcher.AddMessageHandler(typeof(WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT), OnAnswer, true);
		NetworkDispatcher.AddMessageHandler(typeof(WOOPAROOMT_RES_STAR2_EVOLVE), OnAnswer, true);
	}

	public void Dispose()
	{
		NetworkDispatcher.RemoveMessageHandler(WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT.nMsgID, OnAnswer);
		NetworkDispatcher.RemoveMessageHandler(WOOPAROOMT_RES_STAR2_EVOLVE.nMsgID, OnAnswer);
		PlayerLoop.Clear();
		_server.Dispose();
	}

	void OnAnswer(XDR.IMessage message) { _answers.Add(message); }

	void Send(int answers, params XDR.IMessage[] requests)
	{
		foreach(var request in requests) {
			ActionManager.instance.SendAccumulatedAction(request);
		}
		Assert.True(PlayerLoop.FramesUntil(() => _answers.Count >= answers));
	}

	[Fact]
	public void StoneListAndEvolveRoundTripThroughTheServer()
	{
		var player = _server["player1"];
		player.stones = new Dictionary<ushort, ushort> { { 1, 4 }, { 6, 2 }, { 8, 2 }, { 10, 1 } };
		player.wooparoos[7] = 1;
		var evolve = new WOOPAROOMT_REQ_STAR2_EVOLVE { unRequestTime = Timer.GetCurTime(), targetinstanceNo = 7, dbHabitatMana = 12.5 };

		Send(2, new WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT { unRequestTime = Timer.GetCurTime() }, evolve);

		var list = Assert.IsType<WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT>(_answers[0]);
		Assert.Equal(0u, list.unError);
		Assert.Equal(new Dictionary<ushort, ushort> { { 1, 4 }, { 6, 2 }, { 8, 2 }, { 10, 1 } }, list.counts);
		Assert.Equal(0u, Assert.IsType<WOOPAROOMT_RES_STAR2_EVOLVE>(_answers[1]).unError);
		// quiz of wooparoo 1: four 1, two 6, two 8 and a 9 the joker stands in for
		Assert.All(player.stones.Values, count => Assert.Equal(0, count));
		Assert.Equal(101, player.wooparoos[7]);
	}

	[Fact]
	public void EvolveWithTooFewStonesAnswersAnErrorAndTakesNothing()
	{
		var player = _server["player1"];
		player.stones = new Dictionary<ushort, ushort> { { 1, 4 }, { 6, 2 }, { 8, 2 } };
		player.wooparoos[7] = 1;

		Send(1, new WOOPAROOMT_REQ_STAR2_EVOLVE { unRequestTime = Timer.GetCurTime(), targetinstanceNo = 7 });

		Assert.Equal(GameServer.ERROR_NOT_ENOUGH_MAGIC_ELEMENT, Assert.IsType<WOOPAROOMT_RES_STAR2_EVOLVE>(_answers[0]).unError);
		Assert.Equal(new Dictionary<ushort, ushort> { { 1, 4 }, { 6, 2 }, { 8, 2 } }, player.stones);
		Assert.Equal(1, player.wooparoos[7]);
	}
}
