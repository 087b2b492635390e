/*
 * Runs a networked match on top of GameController. Local actions run the base logic and then send
 * a matching request through MultiplayerManager. Peer messages arrive through IMultiplayerGame and
 * are queued as commands, which Update runs one at a time. Startup is a handshake: swap decks,
 * pick player 1 and a shared seed, StartGame, then count GameScreenLoaded and DrawCardsComplete
 * from both sides, moving on when each count reaches two. A per-round countdown fires timer
 * triggers and loses the game if it runs out on our own turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Analytics;
using UnityEngine;
using Random = UnityEngine.Random;

public class MultiplayerGameController : GameController, INetworkCommandsBridge, IMultiplayerGame
{
	#region Variables and Properties

	/// <summary>
	/// Commands built from peer messages, drained by ExecuteNextCommand.
	/// </summary>
	private readonly Queue<ICommand> _commandsQueue = new Queue<ICommand>();
	/// <summary>
	/// Countdown triggers checked by UpdateTimer and reset by StopTimer.
	/// </summary>
	private readonly List<ITrigger> _timerTriggers = new List<ITrigger>();
	private IReadOnlyCardDeck _playerDeck;
	private IReadOnlyCardDeck _opponentDeck;
	private string _opponentName;
	private int _opponentRank;
	/// <summary>
	/// This counter and the next one are each bumped once by this side and once by the peer
	/// message, so reaching 2 means both sides are ready.
	/// </summary>
	private int _loadedGamesCount;
	private int _drawCardsCompleteCount;

	/// <summary>
	/// Holds the latest own life and power; created on first use, then updated in place.
	/// </summary>
	private Dictionary<string, object> playerUpdateData = null;
	private Dictionary<string, object> cardUpdateData = null;

	private ICommand _currentCommand;
	/// <summary>
	/// While true, queued commands run without waiting for the current one to complete (set during
	/// the initial draw).
	/// </summary>
	private bool _ignoreCommandQueue;
	/// <summary>
	/// Seconds allowed per round.
	/// </summary>
	private float _turnTimer;
	private float _startTime;
	private bool _isTimerEnabled;
	private bool _pulseTimer;
	/// <summary>
	/// Last whole second sent to the view; int.MaxValue forces the first countdown value to
	/// display.
	/// </summary>
	private int _prevTime;

	#endregion

	public MultiplayerGameController(IMainController mainController, IReadOnlyCardDeck playerDeck)
			: base(mainController)
	{
		MultiplayerManager.Instance.RegisterGameInterface(this);

		_playerDeck = playerDeck;

		// Falls back to 60 seconds when the configured value is zero or negative.
		_turnTimer = ParseData.TurnTimer <= 0 ? 60f : ParseData.TurnTimer;

		_prevTime = int.MaxValue;

		_timerTriggers.Add(new TimerTrigger(30, OnFirstTimerTrigger));
		_timerTriggers.Add(new TimerTrigger(10, OnSecondTimerTrigger));
	}

	#region IMultiplayerGame Realize

	/// <summary>
	/// Sends a CardDeck built from the player's deck, the name, and the Elo rating truncated to
	/// int.
	/// </summary>
	Dictionary<string, object> IMultiplayerGame.GetSelfParams()
	{
		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{"Deck", new CardDeck(_playerDeck)},
			{"Name", MainController.GameData.Player.PlayerName},
			{"Rank", (int)MainController.GameData.Player.EloRating.CurrentRating}
		};

		GameLogger.Log("NETWORK Command: GetSelfParams");

		return data;
	}

	void IMultiplayerGame.SetOpponentParams(CardDeck opponentDeck, string name, int rank)
	{
		_opponentDeck = opponentDeck;
		_opponentName = name;
		_opponentRank = rank;

		GameLogger.Log(string.Format("NETWORK Command: SetOpponentParams"));
	}

	void IMultiplayerGame.TryStartGame()
	{
		MultiplayerManager.Instance.SendGetRandomNumberRequest();

		GameLogger.Log(string.Format("NETWORK Command: TryStartGame"));
	}

	/// <summary>
	/// Both sides draw a number from 0 to 999. The opponent is told it is player 1 when its number
	/// is above ours, and ours becomes player 1 when ours is at least its number, so on a tie this
	/// side is player 1. The same seed goes to both so GameRandom matches.
	/// </summary>
	void IMultiplayerGame.SetRandomOpponentNumber(int rndNumber)
	{
		int opponentNumber = rndNumber;
		int selfRndNumber = Random.Range(0, 1000);
		int seed = Random.Range(0, 100);

		MultiplayerManager.Instance.SendStartGameRequest(opponentNumber > selfRndNumber, seed);

		StartGame(selfRndNumber >= opponentNumber, seed);

		GameLogger.Log(string.Format("NETWORK Command: SetRandomOpponentNumber (selfRndNumber {0}, seed {1}",
				selfRndNumber, seed));
	}

	/// <summary>
	/// Path taken by the side that did not decide: it receives its player-1 flag and the seed from
	/// the peer.
	/// </summary>
	void IMultiplayerGame.StartGame(bool isPlayer1, int seed)
	{
		GameLogger.Log(string.Format("NETWORK Command: StartGame (isPlayer1 {0}, seed: {1}", isPlayer1, seed));
		StartGame(isPlayer1, seed);
	}

	void IMultiplayerGame.GameScreenLoaded()
	{
		GameScreenLoaded();
	}

	void IMultiplayerGame.DrawCardsComplete()
	{
		DrawCardsComplete();
	}

	/// <summary>
	/// Peer actions from here on are queued rather than applied at once, so each waits until the
	/// previous command has completed.
	/// </summary>
	void IMultiplayerGame.DrawCard(int cardTag)
	{
		_commandsQueue.Enqueue(new DrawCardCommand(_engine, this, cardTag));
	}

	void IMultiplayerGame.PlaceCard(int cardTag, int index, int slot)
	{
		_commandsQueue.Enqueue(new PlaceCardCommand(_engine, this, cardTag, index, slot));
	}

	/// <summary>
	/// Always applies to PlayerOpponent. Life changes by the difference: received 20 with current
	/// 25 gives ChangeLifeBy(-5). Power is set directly.
	/// </summary>
	void IMultiplayerGame.UpdatePlayer(Dictionary<string, object> updateData, bool isOpponent)
	{
		int life = (int)updateData["Life"];
		int powerPoints = (int)updateData["Power"];
		_engine.PlayerOpponent.ChangeLifeBy(life - _engine.PlayerOpponent.Life);
		_engine.PlayerOpponent.SetPowerPoints(powerPoints);
	}

	/// <summary>
	/// Restarts the countdown for the new round before queuing the change, mirroring the local
	/// RoundChange.
	/// </summary>
	void IMultiplayerGame.RoundChange(int roundState)
	{
		StopTimer();
		StartTimer();

		_commandsQueue.Enqueue(new RoundChangeCommand(_engine, this, roundState));
	}

	/// <summary>
	/// Only stops the timer; the next round change starts it again.
	/// </summary>
	void IMultiplayerGame.Attack()
	{
		StopTimer();

		_commandsQueue.Enqueue(new AttackCommand(_engine));
	}

	void IMultiplayerGame.OpponentCardActivated(int cardTag)
	{
		_commandsQueue.Enqueue(new OpponentCardActivatedCommand(_engine, cardTag));
	}

	void IMultiplayerGame.MoveElusiveCard(int cardTag, int index, int slot)
	{
		_commandsQueue.Enqueue(new MoveElusiveCardCommand(_engine, cardTag, index, slot));
	}

	void IMultiplayerGame.MoveCardToDiscardPile(int cardTag)
	{
		_commandsQueue.Enqueue(new MoveCardToDiscardPileCommand(_engine, cardTag));
	}

	void IMultiplayerGame.DeckClicked()
	{
		_commandsQueue.Enqueue(new DeckClickedCommand(_engine, this));
	}

	void IMultiplayerGame.TargetCard(int cardTag, int slotIndex, int slotType)
	{
		_commandsQueue.Enqueue(new TargetCardCommand(_engine, this, cardTag, slotIndex, slotType));
	}

	/// <summary>
	/// A surrender from the peer ends the scene as a win for this side.
	/// </summary>
	void IMultiplayerGame.OpponentSurrended()
	{
		GameLogger.Log(string.Format("NETWORK Command: OpponentSurrended"));
		StopTimer();
		MonoSingleton<Flurry>.Instance.LogEvent("MP:OpponentSurrended");
		_engine.EndScene(EndReason.Win);
	}

	#endregion

	#region INetworkCommandsBridge Realize

	/// <summary>
	/// Lets commands toggle ObserveOnly, which DrawCard checks before sending.
	/// </summary>
	bool INetworkCommandsBridge.ObserveOnly { set { ObserveOnly = value; } }

	void INetworkCommandsBridge.DrawCard(GameCard card, int indexInHand)
	{
		DrawCard(card, indexInHand);
	}

	SlotType INetworkCommandsBridge.GetOpposingSlotType(SlotType slotType)
	{
		return GetOpposingSlotType(slotType);
	}

	#endregion

	#region Override GameController

	public override void Show()
	{
		MultiplayerManager.Instance.OnPlayerLeftGame = OnPlayerLeftFromGame;
		MultiplayerManager.Instance.OnDisconnected = OnDisconnectedFromPhotonNetwork;

		MultiplayerManager.Instance
						  .SendGetOpponentDeckRequest(new CardDeck(_playerDeck),
													  MainController.GameData.Player.PlayerName,
													  MainController.GameData.Player.PlayerRank);
	}

	/// <summary>
	/// Timer first, then at most one command per frame.
	/// </summary>
	protected override void Update()
	{
		UpdateTimer();
		ExecuteNextCommand();
	}

	/// <summary>
	/// Example: if the current command is still running and the queue is not bypassed, nothing is
	/// dequeued; if _ignoreCommandQueue is set, the next command starts even though the current one
	/// has not completed.
	/// </summary>
	private void ExecuteNextCommand()
	{
		bool executeNext = (_currentCommand == null || _currentCommand.IsCompleted) &&
						   _commandsQueue.Count > 0;

		executeNext |= _ignoreCommandQueue && _commandsQueue.Count > 0;

		if (!executeNext)
			return;

		_currentCommand = _commandsQueue.Dequeue();

		_currentCommand.Execute();
	}

	/// <summary>
	/// Example with a 60 s turn: 12.4 s in, currentTime is 47.6 and intTime is 47. The view updates
	/// only when the whole second drops. At 60 s the timer stops; the game is lost only if it is
	/// our turn.
	/// </summary>
	private void UpdateTimer()
	{
		if (_isTimerEnabled)
		{
			float totalTime = (Time.time - _startTime);
			float currentTime = (_turnTimer - totalTime);
			int intTime = (int)currentTime;

			if (intTime < _prevTime)
			{
				_prevTime = intTime;
				_gameView.UpdateTimer(_prevTime);
			}

			foreach (var trigger in _timerTriggers)
			{
				if (trigger.IsCompleted)
					continue;

				trigger.CheckAndExecute(currentTime);
			}

			//Check turn timeout
			if (totalTime >= _turnTimer)
			{
				StopTimer();

				//Lose if the time ran-out
				if (_engine.IsMyTurn())
					LoseGame();
			}
		}
	}

	/// <summary>
	/// Shows the timer to both players, but plays the warning sound only on our own turn.
	/// </summary>
	private void OnFirstTimerTrigger()
	{
		_gameView.ShowTimer(true, _engine.IsMyTurn());

		if (_engine.IsMyTurn())
			AudioController.Instance.PlaySound("30secondwarning");
	}

	/// <summary>
	/// Starts pulsing the timer; the warning sound again plays only on our turn.
	/// </summary>
	private void OnSecondTimerTrigger()
	{
		_gameView.EnableTimerPulsation(true);

		if (_engine.IsMyTurn())
			AudioController.Instance.PlaySound("30secondwarning");
	}

	/// <summary>
	/// When ObserveOnly is set, the draw is shown locally but not sent to the peer.
	/// </summary>
	protected override void DrawCard(GameCard card, int indexInHand)
	{
		base.DrawCard(card, indexInHand);

		if (!ObserveOnly)
			MultiplayerManager.Instance.SendDrawCardRequest((int)card.CardTag);
	}

	/// <summary>
	/// Sent only when the base accepted the placement.
	/// </summary>
	protected override bool CardPlaced(GameCard card, int index, SlotType slot)
	{
		bool result = base.CardPlaced(card, index, slot);

		if (result)
			MultiplayerManager.Instance.SendPlaceCardRequest((int)card.CardTag, index, (int)slot);

		return result;
	}

	/// <summary>
	/// Skips the opponent; only our own life and power are recorded.
	/// </summary>
	protected override void UpdatePlayer(GamePlayer player)
	{
		if (player == _engine.PlayerOpponent)
			return;

		if (playerUpdateData == null)
		{
			playerUpdateData = new Dictionary<string, object>
			{
				{"Life", player.Life},
				{"Power", player.PowerPoints}
			};
		}
		else
		{
			playerUpdateData["Life"] = player.Life;
			playerUpdateData["Power"] = player.PowerPoints;
		}
	}

	/// <summary>
	/// Restarts the countdown and tells the peer, which restarts its own through
	/// IMultiplayerGame.RoundChange.
	/// </summary>
	protected override void RoundChange(RoundState roundState)
	{
		StopTimer();
		StartTimer();

		MultiplayerManager.Instance.SendRoundChangeRequest((int)roundState);
	}

	protected override void AttackForOpponent()
	{
		StopTimer();

		MultiplayerManager.Instance.SendAttackRequest();
	}

	/// <summary>
	/// Cards with automatic targeting are activated and sent right away; otherwise the view asks
	/// for a target, and ActivateCardForTarget sends the request.
	/// </summary>
	protected override void CardActivated(GameCard card)
	{
		if (_engine.CanActivate(card))
		{
			if (card.HasPrimaryTargetingAuto)
			{
				_engine.ActivateCard(card);
				MultiplayerManager.Instance.SendCardActivateRequest((int)card.CardTag);
			}
			else
				_gameView.SelectTargetForCard(card);
		}
	}

	/// <summary>
	/// The slot is translated before sending, because our slots are the opponent's slots from the
	/// peer's side.
	/// </summary>
	protected override bool MoveElusiveCard(GameCard card, int index, SlotType slot)
	{
		bool result = base.MoveElusiveCard(card, index, slot);

		if (result)
		{
			SlotType opposingSlot = GetOpposingSlotType(slot);
			MultiplayerManager.Instance.SendMoveElusiveCardRequest((int)card.CardTag, index, (int)opposingSlot);
		}

		return result;
	}

	/// <summary>
	/// Discarding is allowed only above the hand limit: with MaxHand 7, a hand of 8 may discard, a
	/// hand of 7 returns false.
	/// </summary>
	protected override bool OnMoveCardToDiscardPile(GameCard card)
	{
		if (card.Player.Hand.Count <= card.Player.Hand.MaxHand)
			return false;

		base.OnMoveCardToDiscardPile(card);
		MultiplayerManager.Instance.SendMoveCardToDiscardPileRequest((int)card.CardTag);

		return true;
	}

	/// <summary>
	/// ObserveOnly is raised around the base call, so the draws it causes are not sent one by one;
	/// the peer gets a single deck-clicked request instead.
	/// </summary>
	protected override void OnDeckClicked()
	{
		if (!_engine.IsMyTurn())
			return;

		ObserveOnly = true;
		base.OnDeckClicked();
		ObserveOnly = false;

		MultiplayerManager.Instance.SendOnDeckClickedRequest();
	}

	protected override bool ActivateCardForTarget(GameCard card, int index, SlotType slotType)
	{
		bool res = base.ActivateCardForTarget(card, index, slotType);

		if (res)
			MultiplayerManager.Instance.SendTargetCardRequest((int)card.CardTag, index, (int)slotType);

		return res;
	}

	/// <summary>
	/// Callbacks are cleared before the base finishes, so a later leave or disconnect does not end
	/// the finished game again.
	/// </summary>
	protected override void FinishGame(Dictionary<string, object> finishGameResult)
	{
		StopTimer();

		MultiplayerManager.Instance.OnPlayerLeftGame = null;
		MultiplayerManager.Instance.OnDisconnected = null;
		base.FinishGame(finishGameResult);
		MainController.GameData.Player.ResetMultiplayerBattleData();
		MainController.GameData.Save(true);
	}

	/// <summary>
	/// On the opponent's turn or while attacking, the button is disabled and actions are blocked.
	/// Otherwise the button label is Discard whenever the hand has enough cards to discard (with no
	/// action attached), else Attack or End Turn, both bound to Turn.
	/// </summary>
	protected override void UpdateTurnButton()
	{
		if (!_engine.IsMyTurn())
		{
			_gameView.EnableTurnButton(false);
			_gameView.BlockActions(true);
			_gameView.SetTurnButtonAction(
					LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textWait"));
		}
		else
		{
			if (_engine.Attacking)
			{
				_gameView.EnableTurnButton(false);
				_gameView.BlockActions(true);
				_gameView.SetTurnButtonAction(
						LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textAttacking"));
			}
			else
			{
				_gameView.EnableTurnButton(true);
				_gameView.BlockActions(false);

				if (_engine.PlayerSelf.IsReadyToAttack)
				{
					if (_engine.PlayerSelf.Hand.HasEnoughCardsToDiscard)
					{
						_gameView.SetTurnButtonAction(
								LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textDiscard"));
					}
					else
					{
						_gameView.SetTurnButtonAction(
								LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textAttack"),
								((IGameListener)this).Turn);
					}
				}
				else
				{
					if (_engine.PlayerSelf.Hand.HasEnoughCardsToDiscard)
					{
						_gameView.SetTurnButtonAction(
								LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textDiscard"));
					}
					else
					{
						_gameView.SetTurnButtonAction(
								LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textEndTurn"),
								((IGameListener)this).Turn);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reported to the peer as a surrender, which the peer turns into its own win.
	/// </summary>
	protected override void LoseGame()
	{
		StopTimer();
		base.LoseGame();
		MultiplayerManager.Instance.SendOpponentSurrended();
	}

	public override void Dispose()
	{
		base.Dispose();
		MultiplayerManager.Instance.UnregisterGameInterface();
	}

	#endregion

	#region Timer

	void StartTimer()
	{
		_startTime = Time.time;
		_isTimerEnabled = true;
	}

	/// <summary>
	/// Resets everything UpdateTimer relies on, so the next StartTimer counts down from the full
	/// turn and re-arms every trigger.
	/// </summary>
	void StopTimer()
	{
		_gameView.ShowTimer(false);
		_gameView.EnableTimerPulsation(false);
		_isTimerEnabled = false;
		_startTime = 0;
		_prevTime = int.MaxValue;

		//Reset Triggers
		foreach (var trigger in _timerTriggers)
			trigger.Reset();
	}

	#endregion

	#region Pivat methods

	/// <summary>
	/// The engine must be initialized first, because the view is built from the engine's players.
	/// </summary>
	private void InitGame(bool isPlayer1)
	{
		_engine.InitGame(_playerDeck,
						 _opponentDeck,
						 isPlayer1,
						 MainController.GameData.Player,
						 _opponentName,
						 _opponentRank);

		_gameView = GameView.Create();
		_gameView.Init(this, _engine.PlayerSelf, _engine.PlayerOpponent);
		AnimationController.Instance.SetGameView(_gameView);

		MainController.GameData.Player.SetMultiplayerOpponentRank(_opponentRank);
		MainController.GameData.Save(true);

		string eventName = "MP";
		var eventArgs = new Dictionary<string, object>
		{
			{"isPlayer1", isPlayer1},
			{"playerRank", MainController.GameData.Player.EloRating.CurrentRatingString()},
			{"opponentRank", _opponentRank}
		};

		Fabric.Answers.Answers.LogLevelStart(eventName, eventArgs);
	}

	/// <summary>
	/// Seeding happens before InitGame, so any GameRandom use during engine setup already follows
	/// the shared seed.
	/// </summary>
	private void StartGame(bool isPlayer1, int seed)
	{
		GameRandom.SetSeed(seed);
		InitGame(isPlayer1);

		MainController.StartPersonalCoroutine(AssetsPreparation());
	}

	/// <summary>
	/// Called once locally from AssetsPreparation and once for the peer's message. Only the second
	/// call hides the wait panel and starts the initial draw; any further call does nothing.
	/// </summary>
	void GameScreenLoaded()
	{
		_loadedGamesCount++;

		if (_loadedGamesCount == 2)
		{
			UIHelper.Instance.ShowTextPanel(false);
			MainController.StartPersonalCoroutine(StartDrawCards());
		}
	}

	void DrawCardsComplete()
	{
		_drawCardsCompleteCount++;

		if (_drawCardsCompleteCount == 2)
		{
			TryStartGame();
		}
	}

	/// <summary>
	/// The handler clears itself, then shows the player-left screen, whose callback ends the game
	/// as a win.
	/// </summary>
	void OnPlayerLeftFromGame()
	{
		MultiplayerManager.Instance.OnPlayerLeftGame = null;
		StopTimer();
		PlayerLeftGameScreen.Create(WinGame);
	}

	void WinGame()
	{
		_engine.EndScene(EndReason.Win);
	}

	/// <summary>
	/// Losing the connection ends the game as a loss for this side.
	/// </summary>
	void OnDisconnectedFromPhotonNetwork()
	{
		MultiplayerManager.Instance.OnDisconnected = null;
		StopTimer();
		MonoSingleton<Flurry>.Instance.LogEvent("MP: Disconnected From Photon");
		_engine.EndScene(EndReason.Lose);
	}

	/// <summary>
	/// Blocks input and prepares views for the last two entries of each deck's card list, so each
	/// deck needs at least two cards. After a fixed 2 s it reports this side as loaded.
	/// </summary>
	private IEnumerator AssetsPreparation()
	{
		_gameView.BlockAllActions(true);
		var cardsAnimations = new List<string>();

		UIHelper.Instance.ShowPreloadPanel(true);

		int playerCardsCount = _engine.PlayerSelf.Deck.Cards.Count;
		int opponentCardsCount = _engine.PlayerOpponent.Deck.Cards.Count;

		_gameView.PrepareCardViewForDraw(_engine.PlayerSelf.Deck.Cards[playerCardsCount - 1]);
		_gameView.PrepareCardViewForDraw(_engine.PlayerSelf.Deck.Cards[playerCardsCount - 2]);

		_gameView.PrepareCardViewForDraw(_engine.PlayerOpponent.Deck.Cards[opponentCardsCount - 1]);
		_gameView.PrepareCardViewForDraw(_engine.PlayerOpponent.Deck.Cards[opponentCardsCount - 2]);

		yield return new WaitForSeconds(2);

		UIHelper.Instance.ShowPreloadPanel(false);

		UIHelper.Instance.ShowTextPanel(true, LocalizationManager.Instance.GetLocalizedStringForKey("@Game.Multiplayer.WaitForOpponent.text"));
		MultiplayerManager.Instance.SendGameScreenLoadedRequest();
		GameScreenLoaded();
	}

	/// <summary>
	/// Draws five cards 0.6 s apart while the queue is bypassed. It then waits for animations,
	/// restores input, pauses 1 s, and reports completion locally and to the peer.
	/// </summary>
	private IEnumerator StartDrawCards()
	{
		_ignoreCommandQueue = true;

		AnimationController.Instance.IsDrawCardsPhase = true;
		AnimationController.Instance.PauseAnimations = false;
		AnimationController.Instance.StartAnimations();

		int initialDrawCount = 0;

		while (initialDrawCount < 5)
		{
			_engine.DrawForPlayer(_engine.PlayerSelf);
			initialDrawCount++;
			yield return new WaitForSeconds(0.6f);
		}

		AnimationController.Instance.StartAnimations();
		yield return MainController.StartPersonalCoroutine(AnimationController.Instance.WaitForAnimations());
		AnimationController.Instance.IgnoreDrawQueue = false;
		AnimationController.Instance.IsDrawCardsPhase = false;

		_gameView.BlockAllActions(false);

		yield return new WaitForSeconds(1f);
		//wait for activating cards and trigered abilities
		MultiplayerManager.Instance.SendDrawCardsComplete();
		DrawCardsComplete();
	}

	/// <summary>
	/// Restores one-at-a-time command order, then starts the engine and the first countdown.
	/// </summary>
	private void TryStartGame()
	{
		_ignoreCommandQueue = false;
		_engine.TryStartGame();
		StartTimer();
	}

	/// <summary>
	/// Mirrors our and opponent slots. OpponentFront and any other value map to OurFront.
	/// </summary>
	private SlotType GetOpposingSlotType(SlotType slotType)
	{
		switch (slotType)
		{
			case SlotType.OurBack:
				return SlotType.OpponentBack;
			case SlotType.OurFront:
				return SlotType.OpponentFront;
			case SlotType.OpponentBack:
				return SlotType.OurBack;
			case SlotType.OpponentFront:
			default:
				return SlotType.OurFront;
		}
	}

	#endregion
}
