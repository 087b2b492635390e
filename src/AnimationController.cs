/*
 * Plays queued card-game animations one batch at a time and reports when all of them have
 * finished. Callers add effects through AddNewAnimationEffect or AddNewAnimationsQueue.
 * PlayAnimationsQueue takes queues in FIFO order and asks the running queue for batches of
 * effects. It starts a coroutine for each effect by type, then waits before asking for the next
 * batch. Each effect raises _runningAnimationsCount when it starts, and its handler lowers it
 * through AnimationCompleted, usually after running the effect's AnimationCompleteAction. When no
 * queues remain, IsAnimationsFinished becomes true, which fires OnAnimationsFinished, and the turn
 * button and tutorial are refreshed. Every coroutine runs on this component, so StopAllAnimations
 * can cancel them all at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class AnimationController : MonoBehaviour
{
	public static AnimationController Instance { get; private set; }

	private const float DelayAfterCardViewScreated = 0.1f;
	private const float DelayIfAttacking = 0.2f;
	private const float DelayIfDrawing = 0.7f;

	private GameView _gameView = null;

	/// <summary>
	/// Non-null only while PlayAnimationsQueue is playing a queue; PlayAnimationsQueue also uses it
	/// as the guard that lets only one player run at a time.
	/// </summary>
	private AnimationsQueue _currentRunnigQueue;
	public AnimationsQueue LastAnimationsQueue { get; private set; }

	/// <summary>
	/// Prefers the playing queue, then the newest queued one. Only when both are null does it
	/// create and enqueue an empty queue, and it does not start playback for that queue.
	/// </summary>
	public AnimationsQueue CurrentRunningQueue
	{
		get
		{
			if (_currentRunnigQueue != null)
				return _currentRunnigQueue;

			if (LastAnimationsQueue != null)
				return LastAnimationsQueue;

			AnimationsQueue queue = new AnimationsQueue();
			AddNewAnimationsQueue(queue);
			return queue;
		}
	}

	/// <summary>
	/// Queues waiting to play, in FIFO order. LastAnimationsQueue is the newest one added, and it
	/// can be the same object that is currently playing.
	/// </summary>
	private readonly Queue<AnimationsQueue> _animQueueList = new Queue<AnimationsQueue>();

	public bool PauseAnimations { get; set; }

	private int _runningAnimationsCount;

	private bool _isAnimationsFinished = true;
	public bool IsAnimationsFinished
	{
		get
		{
			return _isAnimationsFinished;
		}
		set
		{
			_isAnimationsFinished = value;

			// The callback fires on every assignment of true, including when the value was already
			// true.
			if (value && OnAnimationsFinished != null)
			{
				OnAnimationsFinished();
			}
		}
	}

	public int RunningAnimationsCount 
	{
		get
		{
			return _runningAnimationsCount;
		}
	}

	/// <summary>
	/// Holds one entry per started effect; AnimationCompleted removes the first matching entry.
	/// </summary>
	private List<AnimationType> _runningAnimationTypes = new List<AnimationType>();

	public Action OnAnimationsFinished { get; set; }

	public bool IgnoreDrawQueue { get; set; }

	public bool IsAttackPhase { get; set; }
	public bool IsDrawCardsPhase { get; set; }

	/// <summary>
	/// These cached yield instructions are reused across coroutines, so the waits do not allocate a
	/// new object each time.
	/// </summary>
	private readonly WaitForSeconds _waitZeroPointTwo = new WaitForSeconds(0.2f);
	private readonly WaitForSeconds _waitZeroPointhree = new WaitForSeconds(0.3f);
	private readonly WaitForSeconds _waitIfDrawing = new WaitForSeconds(DelayIfDrawing);
	private readonly WaitForSeconds _waitIfAttacking = new WaitForSeconds(DelayIfAttacking);
	private readonly WaitForSeconds _waitAfterCardViewCreating = new WaitForSeconds(DelayAfterCardViewScreated);

	private void Awake()
	{
		Instance = this;	
	}

	public void SetGameView(GameView gameView)
	{
		_gameView = gameView;
	}

	/// <summary>
	/// The queue becomes the target for later AddNewAnimationEffect calls. This method does not
	/// start playback.
	/// </summary>
	public void AddNewAnimationsQueue(AnimationsQueue animQueue)
	{
		LastAnimationsQueue = animQueue;
		_animQueueList.Enqueue(animQueue);
	}

	/// <summary>
	/// Adds to the newest queue, creating one if needed, and then tries to start playback. If a
	/// queue is already playing, and it is the same object as LastAnimationsQueue, the effect joins
	/// that playing queue.
	/// </summary>
	public void AddNewAnimationEffect(AnimationEffect effect)
	{
		if (LastAnimationsQueue != null)
		{
			LastAnimationsQueue.AddEffect(effect);
		}
		else
		{
			LastAnimationsQueue = new AnimationsQueue();
			LastAnimationsQueue.AddEffect(effect);
			_animQueueList.Enqueue(LastAnimationsQueue);
		}
		StartAnimations();
	}

	public void StartAnimations()
	{	
		// A new player coroutine is started on each call; PlayAnimationsQueue exits at once if one
		// is already running or playback is paused.
		StartCoroutine(PlayAnimationsQueue());
	}

	public void StopAllAnimations()
	{
		// StopAllCoroutines cancels every move, tween wait and polling loop started by this
		// component, so none of their completion actions or AnimationCompleted calls will run. The
		// resets below clear the counters those calls would have lowered.
		StopAllCoroutines();

		_currentRunnigQueue = null;
		LastAnimationsQueue = null;
		_runningAnimationsCount = 0;
		_runningAnimationTypes.Clear();
		_animQueueList.Clear();
		OnAnimationsFinished = null;
		IgnoreDrawQueue = false;
		IsAttackPhase = false;
		IsDrawCardsPhase = false;
	}

	/// <summary>
	/// Removes one matching type entry and lowers the count. The clamp at zero lets the polling
	/// loop in WaitForAnimationsEnded end even if completions outnumber starts.
	/// </summary>
	private void AnimationCompleted(AnimationType type)
	{
		_runningAnimationTypes.Remove(type);
		_runningAnimationsCount--;

		if (_runningAnimationsCount < 0)
		{
			_runningAnimationsCount = 0;
		}
	}

	private IEnumerator PlayAnimationsQueue()
	{
		// A second player started while one runs, or while paused, simply ends. The running player
		// picks up queued work itself through the restart at the end of this method.
		if (_currentRunnigQueue != null || PauseAnimations)
		{
			yield break; // breaks another animation queue
		}

		_currentRunnigQueue = _animQueueList.Count > 0 ? _animQueueList.Dequeue() : null;

		if (_currentRunnigQueue == null)
		{
			yield break;
		}

		// The false value makes WaitForAnimations block until this player drains every queue.
		IsAnimationsFinished = false;

		bool isAnimQueueEnded = false;
		while (isAnimQueueEnded != true)
		{
			// Each pass gets the next batch from the queue, passing IgnoreDrawQueue along. An
			// empty batch is what ends the queue.
			List<AnimationEffect> effectsForPlay = _currentRunnigQueue.GetAnimationsForPlay(IgnoreDrawQueue);
			if (effectsForPlay.Count == 0)
			{
				_currentRunnigQueue = null;
				isAnimQueueEnded = true; // should exit from while
				continue;
			}
			foreach (AnimationEffect animationEffect in effectsForPlay)
			{
				// The count goes up before dispatch. Each branch's handler must call
				// AnimationCompleted once for the default wait to finish.
				_runningAnimationsCount++;

				GameLogger.Log("Started animation effect: \n" + animationEffect.ToString());

				if (animationEffect.TypeOfAnimation == AnimationType.AnimateEffect)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					StartCoroutine(AnimateEffectOnCard(animationEffect));
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateCardThrust)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					StartCoroutine(AnimateCardThust(animationEffect.VictimOfAnimation.CardView, animationEffect.AnimationCompleteAction));
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateDestroyCard)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);

					CardView cView = animationEffect.VictimOfAnimation.CardView;
					// A destroyed card may have no view. In that case one is built on its source
					// container, or on its owner's deck button, so the move to the discard pile
					// has something to show. The 0.1 s wait that follows also delays the rest of
					// this batch.
					if (cView == null)
					{
						GameCard card = animationEffect.VictimOfAnimation;
						bool isPlayerOwner = card.Player == _gameView.PlayerUI.Player;

						GameObject parentForCard = null;
						if (animationEffect.MoveFrom != null)
						{
							parentForCard = _gameView.GetContainerTransform(animationEffect.MoveFrom).gameObject;
						}
						else
						{
							parentForCard = !isPlayerOwner ? _gameView.OpponentUI.FullDeckButton.gameObject : _gameView.PlayerUI.FullDeckButton.gameObject;
						}

						cView = _gameView.CreateAndSetupPlayerCardView(card, parentForCard, true);
						yield return _waitAfterCardViewCreating;
					}

					NGUITools.SetActive(cView.gameObject, true);
					cView.CardWidget.ResizeCollider();

					// If the view is already heading to the discard pile, the effect is counted
					// done at once and only its action runs, so the card is not moved twice.
					if (cView.AnimationInProgress == AnimationType.AnimateDestroyCard)
					{
						AnimationCompleted(AnimationType.AnimateDestroyCard);

						if (animationEffect.AnimationCompleteAction != null)
						{
							animationEffect.AnimationCompleteAction();
						}
					}
					else
					{
						StartCoroutine(MoveCardToDiscardPile(cView, animationEffect.AnimationCompleteAction, AnimationType.AnimateDestroyCard));
					}
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateEffectPlayer)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					StartCoroutine(AnimateEffectPlayer(animationEffect));
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateToDeck ||
						animationEffect.TypeOfAnimation == AnimationType.AnimateToHand ||
						animationEffect.TypeOfAnimation == AnimationType.AnimateToBoard)
				{
					GameLogger.Log("Start animation " + animationEffect.TypeOfAnimation);
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					StartCoroutine(MoveCard(animationEffect));
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateRemove)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					// RemoveCard finishes its bookkeeping right away; the fade and destroy
					// continue on their own tween.
					RemoveCard(animationEffect.VictimOfAnimation);
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateAction)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					// The action runs on the spot, so it happens before later effects in the same
					// batch are dispatched.
					if (animationEffect.AnimationCompleteAction != null)
					{
						animationEffect.AnimationCompleteAction();
					}
					AnimationCompleted(AnimationType.AnimateAction);
				}
				else if (animationEffect.TypeOfAnimation == AnimationType.AnimateReveal)
				{
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
					StartCoroutine(AnimateRevealForCard(animationEffect.VictimOfAnimation));
				}
				else
				{
					GameLogger.Log("Unknown animation added to queue: " + animationEffect.TypeOfAnimation);
					_runningAnimationTypes.Add(animationEffect.TypeOfAnimation);
				}
			}

			// The next batch is requested only after this wait, so batches play in sequence while
			// effects within a batch overlap.
			yield return StartCoroutine(WaitForAnimationsEnded());
		}

		// Before the queue finishes, another queue is started by a fresh coroutine instead of
		// looping here, so the finished flag stays false across queues.
		if (_animQueueList.Count > 0)
		{
			StartCoroutine(PlayAnimationsQueue());
		}
		else
		{
			LastAnimationsQueue = null;
			IsAnimationsFinished = true;
			_gameView.UpdateTurnButton();

			if (TutorialScreenView.Instance != null)
				TutorialScreenView.Instance.ShowTutorial();
		}
	}

	/// <summary>
	/// During attack and draw phases, fixed delays of 0.2 s and 0.7 s replace waiting on the
	/// counter, so the next batch can start while moves are still running. Otherwise the count is
	/// checked every 0.5 s.
	/// </summary>
	private IEnumerator WaitForAnimationsEnded()
	{
		if (IsAttackPhase)
		{
			yield return _waitIfAttacking;
		}
		else if (IsDrawCardsPhase)
		{
			yield return _waitIfDrawing; 
		}
		else
		{
			while (_runningAnimationsCount > 0)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
	}

	/// <summary>
	/// Lets other coroutines yield until the whole chain of queues ends; the flag is checked every
	/// 0.3 s.
	/// </summary>
	public IEnumerator WaitForAnimations()
	{
		while (IsAnimationsFinished == false)
		{
			yield return _waitZeroPointhree;
		}
	}

	/// <summary>
	/// This is true if the playing queue still holds such an effect for the card, or if the card's
	/// view is in the middle of that animation.
	/// </summary>
	public bool HasAnimationForCard(GameCard card, AnimationType animationType)
	{
		if (_currentRunnigQueue != null)
		{
			return _currentRunnigQueue.HasAnimationForCard(animationType, card) || card.CardView.AnimationInProgress == animationType;
		}

		return card.CardView.AnimationInProgress == animationType;
	}

	private IEnumerator AnimateCardThust(CardView cardView, Action animationCompleteAction)
	{
		// The clip name depends on which side owns the view. The coroutine then checks the legacy
		// Animation every 0.2 s until the clip stops.
		if (_gameView.IsPlayerCardView(cardView))
		{
			cardView.GetComponent<Animation>().Play("PlayerCardThust");
		}
		else
		{
			cardView.GetComponent<Animation>().Play("OpponentCardThust");
		}

		while (cardView.GetComponent<Animation>().isPlaying)
		{
			yield return _waitZeroPointTwo;
		}

		if (animationCompleteAction != null)
		{
			animationCompleteAction();
		}

		AnimationCompleted(AnimationType.AnimateCardThrust);
	}

	/// <summary>
	/// The view leaves the game view's list at once, and the alpha tween to 0 and scale tween to
	/// 1.5 both run over 1 s.
	/// </summary>
	public void RemoveCard(GameCard card)
	{
		CardView cView = card.CardView;

		if (cView != null)
		{
			TweenAlpha.Begin(cView.gameObject, 1, 0); // to be sure animation ok, not wait callback from animation

			TweenScale tS = TweenScale.Begin(cView.gameObject, 1, new Vector3(1.5f, 1.5f, 1.5f));
			_gameView.RemoveFromCardViewList(cView);

			// The handler is declared before it is assigned so the lambda can refer to itself and
			// unregister from onFinished when it runs.
			EventDelegate.Callback callback = null;
			callback = () =>
			{
				EventDelegate.Remove(tS.onFinished, callback);
				cView.Card.OnModelChanged = null;
				cView.Dispose();
				Destroy(cView.gameObject);
			};

			EventDelegate.Add(tS.onFinished, callback);
		}
		else
		{
			GameLogger.LogWarning(string.Format("RemoveCard animation. CardView for card {0} == null", card.Name));
		}

		AnimationCompleted(AnimationType.AnimateRemove);
	}

	private IEnumerator MoveCardToDiscardPile(CardView cardView, Action actionAfterComplete, AnimationType animType)
	{
		// Waiting one frame lets a view created this frame finish its layout before it is measured
		// and reparented.
		yield return new WaitForEndOfFrame();

		// A view already in this animation is not moved again. Whichever path is taken, the action
		// and AnimationCompleted below still run, so the counter drops.
		if (cardView != null && cardView.AnimationInProgress != animType)
		{
			cardView.AnimationInProgress = animType;

			Transform dpTransform = _gameView.IsPlayerCardView(cardView) ? _gameView.PlayerUI.DiscardedDeck.transform : _gameView.OpponentUI.DiscardedDeck.transform;
			UI2DSprite discardedCardImage = dpTransform.GetComponent<UI2DSprite>();

			// The old parent grid is recorded before reparenting so it can close the gap left by
			// the card.
			UIGrid parentGrid = cardView.transform.parent.GetComponent<UIGrid>();

			Transform backCardSide = cardView.CardContent.transform.FindChild("Back");
			NGUITools.SetActive(backCardSide.gameObject, false);

			// After reparenting, localPosition is relative to the pile, so the spring target of
			// zero is the pile's centre.
			cardView.transform.parent = dpTransform;

			bool cardInMove = true;
			GameTools.AdjustDepth(cardView.gameObject, 100);

			// The scale tween lasts longer for far cards: distance 400 with deltaTime 0.016 gives
			// 400 × 0.016 / 8 = 0.8 s.
			float tweenScaleDuration = Vector3.Distance(cardView.transform.localPosition, Vector3.zero) * Time.deltaTime / 8f;

			// The card shrinks to the pile sprite's size; a 100 × 140 pile and a 200 × 280 card
			// give a scale of 0.5 × 0.5.
			Vector3 targetScale = new Vector3((float)discardedCardImage.width / (float)cardView.CardContent.width, 
				(float)discardedCardImage.height / (float)cardView.CardContent.height); 

			TweenScale.Begin(cardView.gameObject, tweenScaleDuration, targetScale); 

			SpringPosition spring = SpringPosition.Begin(cardView.gameObject, Vector3.zero, 8);
			if (spring.onFinished != null)
			{
				spring.onFinished(); //In case of zero distance onFinished action won't call. So we call it manually
			}

			spring.onFinished = () => { cardInMove = false; };
			// All game actions are blocked on every frame of the move and unblocked once the
			// spring reports arrival.
			while (cardInMove)
			{
				_gameView.BlockAllActions(true);
				yield return new WaitForEndOfFrame();
			}
			_gameView.BlockAllActions(false);

			spring.onFinished = null;
			// The model callback is detached before Dispose so later model changes don't reach a
			// destroyed view.
			cardView.Card.OnModelChanged = null;
			_gameView.RemoveFromCardViewList(cardView);
			cardView.AnimationInProgress = AnimationType.None;
			cardView.Dispose();
			NGUITools.Destroy(cardView.gameObject);

			if (parentGrid != null)
			{
				parentGrid.repositionNow = true;
			}
		}
		else
		{
			GameLogger.LogWarning(string.Format("MoveCardToDiscardPile not completed for card: Name = {0}, AnimationInProgress = {1}", cardView != null ? cardView.Card.Name : "null", cardView != null ? cardView.AnimationInProgress.ToString() : "null"));
		}

		if (actionAfterComplete != null)
		{
			actionAfterComplete();
		}

		AnimationCompleted(animType);
	}

	public IEnumerator MoveCard(AnimationEffect effect)
	{
		// Source and destination containers are mapped to their scene transforms. The source's
		// UIGrid, if any, is repositioned after the card leaves it.
		GameCardContainer from = effect.MoveFrom;
		GameCardContainer to = effect.MoveTo;
		GameCard card = effect.VictimOfAnimation;

		Transform fromTransform = _gameView.GetContainerTransform(from);
		Transform toTransform = _gameView.GetContainerTransform(to);

		UIGrid parentGrid = fromTransform != null ? fromTransform.GetComponent<UIGrid>() : null;

		bool isPlayerOwner = card.Player == _gameView.PlayerUI.Player;

		// The move to the discard pile is handed off with the effect's own type, so that coroutine
		// is the one that reports completion.
		if (to is GameDiscardPile)
		{
			StartCoroutine(MoveCardToDiscardPile(card.CardView, effect.AnimationCompleteAction, effect.TypeOfAnimation));
			yield break;
		}

		CardView view = card.CardView; 
		if (view == null)
		{
			// A missing view is created on the source, or on the destination if the source has no
			// transform, so the card appears to travel from there.
			Transform parentForView = fromTransform ?? toTransform;
			GameLogger.Log("Creating CardView for card " + card);
			view = !isPlayerOwner ? _gameView.CreateAndSetupOpponentCardView(card, parentForView.gameObject, false) : _gameView.CreateAndSetupPlayerCardView(card, parentForView.gameObject, false);
		}

		NGUITools.SetActive(view.gameObject, true);
		view.CardWidget.ResizeCollider();

		// This coroutine doesn't report completion itself; the slot, hand or deck coroutine it
		// starts does.
		if (to is GameSlot)
		{
			StartCoroutine(MoveCardViewToSlot(view, toTransform, !isPlayerOwner, true, effect.AnimationCompleteAction));

			if (parentGrid != null)
			{
				parentGrid.repositionNow = true;
			}
		}
		else if (to is GameHand)
		{
			if (!isPlayerOwner)
			{
				_gameView.SetUpAsOpponentCardView(view);
			}
			else
			{
				_gameView.SetupAsPlayerCardView(view);
			}
			GameLogger.Log(string.Format("Start move card {1} to hand index: {0}", effect.IndexInHand, card.Name));
			StartCoroutine(MoveCardViewToHand(view,
				!isPlayerOwner ? _gameView.OpponentUI.PlayerDeckGrid as UICustomGrid : _gameView.PlayerUI.PlayerDeckGrid as UICustomGrid,
				effect.IndexInHand, effect.AnimationCompleteAction));
		}
		else if (to is GameDeck)
		{
			StartCoroutine(MoveCardToDeck(card.CardView, isPlayerOwner ? _gameView.PlayerUI.FullDeckButton.transform :  _gameView.OpponentUI.FullDeckButton.transform, effect.AnimationCompleteAction));

			if (parentGrid != null)
			{
				parentGrid.repositionNow = true;
			}
 
			_gameView.RemoveFromCardViewList(card.CardView);
		}
	}

	private IEnumerator MoveCardViewToSlot(CardView view, Transform parent, bool isOpponent, bool withAnimation, Action actionAfterComplete)
	{
		// A view already moving to the board only gets its action and completion; its current move
		// is not restarted.
		if (view.AnimationInProgress == AnimationType.AnimateToBoard)
		{
			if (actionAfterComplete != null)
			{
				actionAfterComplete();
			}
			AnimationCompleted(AnimationType.AnimateToBoard);
			yield break;
		}
		view.AnimationInProgress = AnimationType.AnimateToBoard;
		view.transform.parent = parent;
		// This tells NGUI the widget's parent changed, so its panel and depth are recomputed after
		// reparenting.
		NGUITools.MarkParentAsChanged(view.gameObject);

		if (isOpponent)
		{
			_gameView.SetUpOpponentPlacingCard(view);
		}

		// With animation disabled, the card snaps to the slot centre and completes in the same
		// frame.
		if (!withAnimation)
		{
			view.transform.localPosition = Vector3.zero;
			if (actionAfterComplete != null)
			{
				actionAfterComplete();
			}
			AnimationCompleted(AnimationType.AnimateToBoard);
			yield break;
		}

		bool cardInMove = true;
		GameTools.AdjustDepth(view.gameObject, 100);
		yield return new WaitForEndOfFrame();

		SpringPosition spring = SpringPosition.Begin(view.gameObject, Vector3.zero, 10);
		if (spring.onFinished != null)
		{
			//In case of zero distance onFinished action won't call. So we call it manually
			spring.onFinished();
		}

		spring.onFinished = () => { cardInMove = false; };
		// The collider stays off while the spring moves, checked every 0.2 s, so the card can't be
		// clicked mid-flight.
		while (cardInMove)
		{
			view.EnableCollider(false);
			yield return _waitZeroPointTwo;
		}

		spring.onFinished = null;

		// Action cards keep the raised depth and a disabled collider after landing; other cards
		// get both back.
		if (!view.Card.IsAction)
		{
			GameTools.ResetDepth(view.gameObject, 100);
		}

		if (actionAfterComplete != null)
		{
			actionAfterComplete();
		}

		if(!view.Card.IsAction) { 
			view.EnableCollider(true);
		}
		view.AnimationInProgress = AnimationType.None;

		AnimationCompleted(AnimationType.AnimateToBoard);
	}

	private IEnumerator MoveCardViewToHand(CardView view, UICustomGrid handGrid, int cardIndex, Action actionAfterComplete)
	{
		// Dragging in the owner's hand is blocked until the card has landed and 0.3 s more have
		// passed.
		view.Card.Player.Hand.BlockDragActions(true);
		// The grid makes room at the target index before the card is inserted as a sibling at that
		// same index.
		handGrid.EarlyReposition(cardIndex);
		view.transform.parent = handGrid.transform;
		view.transform.SetSiblingIndex(cardIndex);

		bool cardInMove = true;
		GameTools.AdjustDepth(view.gameObject, 100);
		yield return new WaitForEndOfFrame();

		AudioController.Instance.PlaySound("CardToHand");	

		// The target x is cellWidth × index; a 120-wide cell at index 3 gives 360.
		SpringPosition spring = SpringPosition.Begin(view.gameObject, new Vector3(handGrid.cellWidth * cardIndex, 0f), 15f);
		if (spring.onFinished != null)
		{
			spring.onFinished();
		}

		spring.onFinished = () => { cardInMove = false; };
		while (cardInMove)
		{
			view.EnableCollider(false);
			yield return _waitZeroPointTwo;
		}

		// The +100 lift is undone, then depth is shifted by −5 × index, e.g. −15 for index 3,
		// before the hand is rearranged.
		GameTools.ResetDepth(view.gameObject, 100);
		GameTools.AdjustDepth(view.gameObject, -5 * cardIndex);
		_gameView.RearrangeHand(handGrid);
		if (actionAfterComplete != null)
		{
			actionAfterComplete();
		}

		yield return _waitZeroPointhree;
		view.EnableCollider(true);
		view.Card.Player.Hand.BlockDragActions(false);
		AnimationCompleted(AnimationType.AnimateToHand);
	}

	private IEnumerator MoveCardToDeck(CardView cardView, Transform deckTransform, Action actionAfterComplete)
	{
		cardView.transform.parent = deckTransform;
		bool inMove = true;
		GameTools.AdjustDepth(cardView.gameObject, 100);

		UI2DSprite deckSprite = _gameView.IsPlayerCardView(cardView) ? _gameView.PlayerUI.FullDeckButton.GetComponent<UI2DSprite>() : _gameView.OpponentUI.FullDeckButton.GetComponent<UI2DSprite>();
		// Distance and scale are measured right after reparenting to the deck button. The formula
		// is the same as the one in MoveCardToDiscardPile.
		float tweenScaleDuration = Vector3.Distance(cardView.transform.localPosition, Vector3.zero) * Time.deltaTime / 8f;
		Vector3 targetScale = new Vector3((float)deckSprite.width / (float)cardView.CardContent.width, (float)deckSprite.height / (float)cardView.CardContent.height); 

		yield return new WaitForEndOfFrame();
		TweenScale.Begin(cardView.gameObject, tweenScaleDuration, targetScale);

		SpringPosition spring = SpringPosition.Begin(cardView.gameObject, Vector3.zero, 10);
		if (spring.onFinished != null)
		{
			//In case of zero distance onFinished action won't call. So we call it manually
			spring.onFinished();
		}

		spring.onFinished = () => { inMove = false; };
		while (inMove)
		{
			cardView.EnableCollider(false);
			yield return _waitZeroPointTwo;
		}

		spring.onFinished = null;
		// A card going into the deck is not kept on screen: its view is disposed and destroyed
		// once it arrives.
		cardView.Dispose();
		NGUITools.Destroy(cardView.gameObject);

		if (actionAfterComplete != null)
		{
			actionAfterComplete();
		}

		AnimationCompleted(AnimationType.AnimateToDeck);
	}

	private IEnumerator AnimateEffectPlayer(AnimationEffect effect)
	{
		// The effect goes to the opponent's panel unless the target is the local player.
		GameView.PlayerView playerView = _gameView.PlayerUI.Player != effect.TargetPlayer ? _gameView.OpponentUI : _gameView.PlayerUI;

		if (!String.IsNullOrEmpty(effect.HealthChange))
		{
			AudioController.Instance.PlayEffectSound(effect.TargetPlayer.SoundForHealthChange(effect.HealthChange));

			StartCoroutine(StartAnimateLabel(playerView.PlayerHealth.transform.parent.gameObject, effect.HealthChange));
		}

		if (!String.IsNullOrEmpty(effect.AnimationName))
		{
			AudioController.Instance.PlayEffectSound(effect.AnimationName);
			
			StartCoroutine(StartAnimateEffectOnPlayer(effect.AnimationName, playerView.PlayerHealth.transform));
		}

		// Completion is reported right away. The label and sprite coroutines keep running without
		// holding up the batch.
		if (effect.AnimationCompleteAction != null)
		{
			effect.AnimationCompleteAction();
		}

		AnimationCompleted(AnimationType.AnimateEffectPlayer);
		yield break;
	}

    private IEnumerator StartAnimateEffectOnPlayer(string animationName, Transform targetTransform)
    {
        bool animationEnded = false;

        // If the texture or config fails to load, the callback ends the wait without playing
        // anything. Otherwise the sprite plays at half scale on the health widget and destroys
        // itself when done.
        DownloadAssetsController.Instance.LoadAnimationSpritesAsync(animationName, (texture, config) =>
            {
                if (texture == null || config == null)
                {
                    animationEnded = true;
                    return;
                }

                RawImageAnimation rawAnimation = RawImageAnimation.Create(texture, config, targetTransform);
                if (rawAnimation != null)
                {
                    rawAnimation.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    rawAnimation.OnAnimationEnd = () =>
                    {
                        rawAnimation.Dispose();
                        Destroy(rawAnimation.gameObject);
                        animationEnded = true;
                    };
                    rawAnimation.Play();
                }
                else
                {
                    animationEnded = true;
                }
            }
        );

        while (animationEnded == false)
        {
            yield return _waitZeroPointTwo;
        }
    }

	private IEnumerator AnimateEffectOnCard(AnimationEffect effect)
	{
		CardView targetCardView = effect.VictimOfAnimation.CardView;
		Transform transformForAnimation = targetCardView ? targetCardView.transform : null;
		Vector3 scale = Vector3.one;

		if (targetCardView == null)
		{
			GameLogger.Log("AnimateEffectOnCard. TargetCardView == NULL. Just run CompleteAction.");

			if (effect.MoveFrom != null)
			{
				GamePlayer targetPlayer = effect.TargetPlayer != null ? effect.TargetPlayer : effect.VictimOfAnimation.Player;
				GameView.PlayerView playerView = _gameView.PlayerUI.Player != targetPlayer ? _gameView.OpponentUI : _gameView.PlayerUI;

				if (effect.MoveFrom is GameDeck)
				{
					transformForAnimation = playerView.FullDeckButton.transform;
					// Effects on cards drawn from the deck play on the deck button at 0.6 scale.
					scale = Vector3.one * 0.6f;
				}
				else if (effect.MoveFrom is GameHand)
				{
					transformForAnimation = playerView.PlayerDeckGrid.transform;
				}
			}
			else if (effect.VictimOfAnimation.Container is GameDiscardPile)
			{
				bool isPlayerOwner = effect.VictimOfAnimation.Player == _gameView.PlayerUI.Player;
				GameObject targetForAnims = isPlayerOwner ? _gameView.PlayerUI.DiscardedDeck : _gameView.OpponentUI.DiscardedDeck;
				// A card in the discard pile gets a fresh face-up view on the pile so the effect
				// has a visible target.
				targetCardView = _gameView.CreateAndSetupOpponentCardView(effect.VictimOfAnimation, targetForAnims, false);

				Transform backCardSide = targetCardView.CardContent.transform.FindChild("Back");
				NGUITools.SetActive(backCardSide.gameObject, false);
				NGUITools.SetActive(targetCardView.gameObject, true);

				transformForAnimation = targetCardView.transform;
			}
			else if (effect.VictimOfAnimation.Container is GameDeck)
			{
				GamePlayer targetPlayer = effect.TargetPlayer != null ? effect.TargetPlayer : effect.VictimOfAnimation.Player;
				GameView.PlayerView playerView = _gameView.PlayerUI.Player != targetPlayer ? _gameView.OpponentUI : _gameView.PlayerUI;
				transformForAnimation = playerView.FullDeckButton.transform;
			}
			else
			{
				// With no place to show the effect, it only runs its action and completes.
				if (effect.AnimationCompleteAction != null)
				{
					effect.AnimationCompleteAction();
				}

				AnimationCompleted(AnimationType.AnimateEffect);
				yield break;
			}
		}

		if (!String.IsNullOrEmpty(effect.HealthChange))
		{
			// Labels are shown where the effect is; in the deck and hand cases that is the deck
			// button or the hand, as there is no view.
			StartCoroutine(StartAnimateLabel(transformForAnimation.gameObject, effect.HealthChange));
		}

		if (!String.IsNullOrEmpty(effect.StrengthChange))
		{
			StartCoroutine(StartAnimateLabel(transformForAnimation.gameObject, effect.StrengthChange));
		}
        if (string.IsNullOrEmpty(effect.AnimationName))
        {
            if (effect.AnimationCompleteAction != null)
            {
                effect.AnimationCompleteAction();
            }

            AnimationCompleted(AnimationType.AnimateEffect);
            yield break;
        }
        // This name is shown as a text label instead of a sprite animation.
        if (effect.AnimationName.Equals("Immune"))
        {
            StartCoroutine(StartAnimateLabel(transformForAnimation.gameObject, effect.AnimationName));
            if (effect.AnimationCompleteAction != null)
            {
                effect.AnimationCompleteAction();
            }

            AnimationCompleted(AnimationType.AnimateEffect);
            yield break;
        }

        // When the user has turned animations off, only the sound plays and the effect completes
        // at once.
        if (!UserSettings.Instance.AnimationsEnabled)
        {
            AudioController.Instance.PlayEffectSound(effect.AnimationName);

            if (effect.AnimationCompleteAction != null)
            {
                effect.AnimationCompleteAction();
            }

            AnimationCompleted(AnimationType.AnimateEffect);
            yield break;
        }

		AudioController.Instance.PlayEffectSound(effect.AnimationName);
		// Unlike the player variant, this waits for the sprite animation to end before running the
		// action and completing.
		yield return StartCoroutine(StartAnimateEffectOnCard(effect.AnimationName, transformForAnimation, scale));

		if (effect.AnimationCompleteAction != null)
		{
			effect.AnimationCompleteAction();
		}

		AnimationCompleted(AnimationType.AnimateEffect);
	}

	private IEnumerator StartAnimateEffectOnCard(string animationName, Transform transformPos, Vector3 scale)
	{
		bool animationEnded = false;

		DownloadAssetsController.Instance.LoadAnimationSpritesAsync(animationName, (texture, config) =>
		{
			if (texture == null || config == null)
			{
				animationEnded = true;
				return;
			}

			// The try/catch makes sure a failure in creating or playing the animation still sets
			// animationEnded, so the polling loop below can end.
			try
			{
				RawImageAnimation rawAnimation = RawImageAnimation.Create(texture, config, transformPos);
				if (rawAnimation != null)
				{
					rawAnimation.transform.localScale = scale;
					rawAnimation.OnAnimationEnd = () =>
					{
						rawAnimation.Dispose();
						Destroy(rawAnimation.gameObject);
						animationEnded = true;
					};
					rawAnimation.Play();
				}
				else
				{
					GameLogger.Log("Animation texture with name " + animationName + " = null");
					animationEnded = true;
				}
			}
			catch (Exception ex)
			{
				GameLogger.Log("Exception in StartAnimateEffectOnCard. Message: " + ex.Message);
				GameLogger.Log("Victim card = " + transformPos.name);
				animationEnded = true;
			}
		});

		while (animationEnded == false)
		{
			yield return _waitZeroPointTwo;
		}
	}

	private IEnumerator StartAnimateLabel(GameObject target, string changeLabel)
	{
		bool animationEnded = false;
		// The label prefab is placed under the target. The coroutine then waits frame by frame
		// until the label reports it has ended, and the callback is cleared after it fires once.
		UILabelAnimation labelAnimation = UIHelper.Instance.CreatePrefab<UILabelAnimation>(PrefabName.LabelAnimation, target);
		labelAnimation.OnAnimationEnded = () =>
		{
			animationEnded = true;
			labelAnimation.OnAnimationEnded = null;
		};
		labelAnimation.StartAnimation(changeLabel);

		while (animationEnded == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator AnimateRevealForCard(GameCard card)
	{
		// The reveal waits one frame before it calls the view, then counts the effect done.
		yield return new WaitForEndOfFrame();
		card.CardView.RevealCard();
		AnimationCompleted(AnimationType.AnimateReveal);
	}
}
