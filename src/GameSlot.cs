/*
 * Models one board slot that holds at most one card, with a side (ours or opponent's), a row
 * (front or back) and an index. AddCard and RemoveCard keep the slot's Card and the card's
 * Container pointing at each other. A card placed here is first taken out of its previous
 * container. CanReceiveCard decides placement from side ownership, row type, the DisabledPath flag
 * and the occupant's ready-elusive state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSlot : GameCardContainer {

	
	public GameSlot () {
		DisabledPath = false;
	}

	public GameCard Card { get; private set; }
	
	public SlotType TypeOfSlot { get; set; }
	public int SlotIndex { get; set; }
	
	public bool DisabledPath {  get; set; }
	
	public bool IsFrontRowType { get { return TypeOfSlot == SlotType.OurFront || TypeOfSlot == SlotType.OpponentFront; } }
	public bool IsBackRowType { get { return TypeOfSlot == SlotType.OurBack || TypeOfSlot == SlotType.OpponentBack; } }
	
	public bool IsOpponentSlot { get { return TypeOfSlot == SlotType.OpponentBack || TypeOfSlot == SlotType.OpponentFront; } }
	
	public bool IsEmpty { get { return Card == null; } }
	
	public static GameSlot CreateSlot(SlotType type, int index) {
		GameSlot slot = new GameSlot();
		
		slot.TypeOfSlot = type;
		slot.SlotIndex  = index;
		
		return slot;
	}
	
	/// <summary>
	/// Card is assigned before the old container's RemoveCard runs. The early return on card ==
	/// Card stops that call from ever clearing this slot.
	/// </summary>
	public override void AddCard (GameCard card)
	{
		if(!CanReceiveCard(card) || card == Card) {
			return;
		}
		
		Card = card;

		if(card.Container != null) {
			card.Container.RemoveCard(card);
		}

		card.Container = this;
	}

	/// <summary>
	/// Requests for any card other than the current occupant are ignored.
	/// </summary>
	public override void RemoveCard (GameCard card)
	{
		if(card != Card) {
			return;
		}
		
		Card.Container = null;
		Card = null;
	}

	public override AnimationType ReceivingAnimationType {
		get { return AnimationType.AnimateToBoard; }
	}
	
	public bool IsCardForces
	{
		get { return Card != null && Card.IsForce; }
	}
	
	public bool EmptyAndAvaliable {
		get { return Card == null && !DisabledPath; }
	}
	
	public bool IsCardReadyToAttack {
		get {
			if(Card == null) {
				return false;
			}
			
			if(Card.IsForce && Card.Ready) {
				return true;
			}
			
			return false;
		}
	}
	
	public void MakeReady ()
	{
		if(Card == null) {
			return;	
		}
		
		Card.SetReady(true);
	}
	
	/// <summary>
	/// Non-gear cards are set to not ready rather than left alone, since SetReady receives IsGear.
	/// </summary>
	public void ReadyIfGear() {
		if(Card == null) {
			return;	
		}
		
		Card.SetReady(Card.IsGear);
	}
	
	private bool MatchesSideOwnershipForCard(GameCard someCard) {
		// The active player owns OurBack and OurFront. The other player owns OpponentBack and
		// OpponentFront.
		bool activePlayer = someCard.Player.IsTheActivePlayer;
		
		if(activePlayer) {
			if(TypeOfSlot == SlotType.OurBack || TypeOfSlot == SlotType.OurFront) {
				return true;
			}
		}
		
		if(!activePlayer) {
			if(TypeOfSlot == SlotType.OpponentBack || TypeOfSlot == SlotType.OpponentFront) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool CanReceiveCard(GameCard card) {

		// Action cards skip the side check, so they can target either player's slots.
		if(!MatchesSideOwnershipForCard(card) && !card.IsAction) {
			return false;
		}

		if(card.IsForce && !IsFrontRowType ) {
			return false;
		}

		if(card.IsBackRowType && !IsBackRowType) {
			return false;
		}
		
		if(DisabledPath) {
			return false;
		}
		
		// An occupied slot still accepts a different card unless the incoming card is
		// ready-elusive and the occupant isn't. Two ready-elusive cards return true.
		if(Card != null) {
			
			if(Card == card) {
				return false;
			}

			if(card.IsReadyElusiveOnBoard && Card.IsReadyElusiveOnBoard) {
				return true;
			}

			if(card.IsReadyElusiveOnBoard && !Card.IsReadyElusiveOnBoard) {
				return false;
			}
			
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds a fresh list on each read, so changing it never changes the slot.
	/// </summary>
	public override IList<GameCard> Cards {
		get { 
			if(Card != null) {
				List<GameCard> cards = new List<GameCard>();
				cards.Add(Card);
				return cards;
			}
			
			return new List<GameCard>(0);	
		}
	}
	
	public override string ToString()
	{
		// An opponent front slot at index 2 gives "Op F 2". Our back slot 0 gives " B 0" with a
		// leading space.
		string type = string.Format("{0} {1} {2}", !IsOpponentSlot ? string.Empty : "Op", !IsFrontRowType ? "B" : "F", SlotIndex.ToString());
		string card = Card == null ? string.Empty : Card.ToString();
		
		return string.Format("{0} ({1})", type, card);
	}
}
