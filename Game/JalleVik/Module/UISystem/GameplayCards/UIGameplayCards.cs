/*
 * Shows a farm card game's hand and board. It passes stack, pot-placement and sell requests to a
 * GameplaySession and plays feedback animations. The session holds the card state. This component
 * holds only view state: board stacks, their saved positions keyed by root card instance id, and
 * the stack objects it has spawned. RefreshAll destroys and rebuilds every stack from the session.
 * Any animation that looks up spawned views has to run before that rebuild. Show must be given a
 * Data object first, because several paths read its targets and callbacks.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Stacking;
using JalleVik.AudioSystem;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.Framework.Core.AudioSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalleVik.Module.UISystem.GameplayCards
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIGameplayCards")]
    public class UIGameplayCards : UIBase
    {
        /// <summary>
        /// Zones found by type. The board zone holds stacks and the hand zone is refreshed straight
        /// from the session. If the array is left empty in the inspector, ResolveReferences fills
        /// it from the children.
        /// </summary>
        [SerializeField] private UIFarmCardZone[] cardZones;

        /// <summary>
        /// Overlay that holds the temporary clones and icons. If it is unset, ResolveReferences
        /// creates a full-canvas layer.
        /// </summary>
        [Header("RETURN TO DECK ANIMATION")]
        [SerializeField] private RectTransform returnAnimationLayer;
        /// <summary>
        /// Seconds for the consumed-card clones to gather into a cluster before they fly off. Every
        /// duration here is clamped to at least 0.01 when used, so zero or negative values still
        /// give a short tween.
        /// </summary>
        [SerializeField] private float gatherDuration = 1f;
        [SerializeField] private float flyToDeckDuration = 0.65f;
        /// <summary>
        /// Radius of the ring that the gathered clones sit on. The fruit icons use 0.6 times this
        /// value.
        /// </summary>
        [SerializeField] private float gatherSpread = 18f;
        /// <summary>
        /// Final uniform scale of the card group when it reaches the deck button.
        /// </summary>
        [SerializeField] private float endScale = 0.12f;
        [SerializeField] private Ease gatherEase = Ease.OutCubic;
        [SerializeField] private Ease flyEase = Ease.InCubic;

        [Header("HARVEST FRUIT ANIMATION")]
        [SerializeField] private Vector2 fruitIconSize = new Vector2(108f, 108f);
        [SerializeField] private float fruitPopDuration = 0.18f;
        [SerializeField] private float fruitFlyDuration = 0.58f;
        /// <summary>
        /// Extra start delay per fruit icon. With 0.08 and five fruits, the last icon starts 0.32
        /// seconds after the first.
        /// </summary>
        [SerializeField] private float fruitStagger = 0.08f;
        [SerializeField] private Ease fruitPopEase = Ease.OutBack;
        [SerializeField] private Ease fruitFlyEase = Ease.InOutCubic;

        private Data data;
        private GameplaySession session;
        /// <summary>
        /// Saved stack positions in the board container's local space, keyed by root card instance
        /// id. Each entry outlives refreshes and is cleared only by ResetBoardViewState.
        /// </summary>
        private readonly Dictionary<string, Vector2> boardAnchoredPositions = new Dictionary<string, Vector2>();
        /// <summary>
        /// Which cards form each board stack. The card lists are rebuilt from the session's pot
        /// contents on each board refresh.
        /// </summary>
        private readonly List<CardStackViewData> boardStacks = new List<CardStackViewData>();
        /// <summary>
        /// Stack objects created by the last board refresh. They are destroyed at the start of the
        /// next refresh.
        /// </summary>
        private readonly List<UICardStack> spawnedStacks = new List<UICardStack>();

        public override void Show(params object[] parameter)
        {
            // Only a Data object in the first slot is accepted. Any other call returns at once and
            // leaves the previous state and display unchanged.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data inputData)
                return;

            data = inputData;
            // A session passed in Data takes priority. Otherwise the one registered with the
            // locator is used.
            session = data.Session ?? LocatorService.GetInstance<GameplaySession>();
            ResolveReferences();
            // Saved positions from an earlier showing are dropped, so stacks are placed again from
            // defaults.
            ResetBoardViewState();
            RefreshAll();
        }

        public StackResult TryStack(UIFarmCard sourceView, UIFarmCard targetView)
        {
            if (sourceView?.CardInstance == null || targetView?.CardInstance == null)
                return StackResult.Fail("Missing card view data.");

            // Dropping onto any card in a stack is redirected to that stack's root board card, so
            // the session always gets the stack's root.
            CardInstance stackTargetCard = ResolveStackTargetCard(targetView);
            StackResult result = session.TryStackCards(sourceView.CardInstance, stackTargetCard);
            // Both harvest animations run before RefreshAll. They find the consumed card views and
            // the board stack in spawnedStacks, which the refresh clears and rebuilds.
            if (result.IsSuccess && result.ResultType == StackResultType.HarvestedFruit)
            {
                PlaySfx(SoundName.SOUND_EFFECT_INGREDIENT_HARVEST);
                PlayConsumedCardsReturnAnimation(result.ConsumedCards);
                PlayHarvestFruitAnimation(result.BoardCard, result.FruitType, result.FruitCount);
            }
            else if (result.IsSuccess)
            {
                PlaySfx(SoundName.SOUND_EFFECT_INGREDIENT_SUCCESS);
            }

            // The display is refreshed and listeners told even on failure, so it always matches
            // the session after an attempt.
            RefreshAll();
            data?.OnCardsChanged?.Invoke();
            return result;
        }

        /// <summary>
        /// The session is resolved lazily here as well, because this is public and can run before
        /// Show.
        /// </summary>
        public void RefreshAll()
        {
            if (session == null)
                session = LocatorService.GetInstance<GameplaySession>();

            ResolveReferences();
            foreach (UIFarmCardZone zone in cardZones)
            {
                if (zone == null)
                    continue;

                // Zones of any other type are left untouched.
                switch (zone.ZoneType)
                {
                    case UIFarmCardZoneType.Hand:
                        // Hand cards are laid out by the zone itself. The null argument is passed
                        // where board refreshes would use stacks.
                        zone.Refresh(session.HandCards, this, null);
                        break;
                    case UIFarmCardZoneType.Board:
                        RefreshBoardStacks(zone);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a drop that landed on no card. It succeeds only for a pot card still in the
        /// hand, dropped at a point inside the board zone.
        /// </summary>
        public bool TryHandleEmptyDrop(UIFarmCard sourceView, PointerEventData eventData)
        {
            if (sourceView?.CardInstance == null || eventData == null)
                return false;

            UIFarmCardZone boardZone = FindZone(UIFarmCardZoneType.Board);
            // The press event camera is used for the hit test, so it matches the camera that
            // started the drag.
            if (boardZone == null || !boardZone.ContainsScreenPoint(eventData.position, eventData.pressEventCamera))
                return false;

            CardInstance card = sourceView.CardInstance;
            if (card.Zone != CardZone.Hand || card.CardType != FarmCardType.Pot)
                return false;

            return TryPlacePotOnBoard(card, boardZone, eventData);
        }

        public bool IsInsideBoardZone(PointerEventData eventData)
        {
            if (eventData == null)
                return false;

            UIFarmCardZone boardZone = FindZone(UIFarmCardZoneType.Board);
            return boardZone != null && boardZone.ContainsScreenPoint(eventData.position, eventData.pressEventCamera);
        }

        /// <summary>
        /// After a sale, the display is refreshed first. OnCardsChanged fires next and
        /// OnHarvestSold last, so sale listeners already see the updated cards.
        /// </summary>
        public SellHarvestResult TrySellHarvest()
        {
            if (session == null)
                session = LocatorService.GetInstance<GameplaySession>();

            SellHarvestResult result = session.TrySellHarvest();
            RefreshAll();
            data?.OnCardsChanged?.Invoke();
            data?.OnHarvestSold?.Invoke(result);
            return result;
        }

        private bool TryPlacePotOnBoard(CardInstance card, UIFarmCardZone boardZone, PointerEventData eventData)
        {
            // The drop point is converted before the session is asked. If conversion fails, no
            // card moves in the session.
            if (!boardZone.TryGetLocalPoint(eventData.position, eventData.pressEventCamera, out Vector2 anchoredPosition))
                return false;

            if (!session.TryPlacePotOnBoard(card))
                return false;

            PlaySfx(SoundName.SOUND_EFFECT_INGREDIENT_SUCCESS);
            // The drop point is recorded before RefreshAll. Otherwise SyncBoardStacksFromSession
            // would give the new pot a default slot instead.
            CreateBoardStack(card, anchoredPosition);
            RefreshAll();
            data?.OnCardsChanged?.Invoke();
            return true;
        }

        private void CreateBoardStack(CardInstance rootCard, Vector2 anchoredPosition)
        {
            // A card already in any stack is not given a second stack, so repeated placements keep
            // one entry.
            if (rootCard == null || FindStackData(rootCard) != null)
                return;

            CardStackViewData stackData = new CardStackViewData(rootCard.InstanceId);
            stackData.Cards.Add(rootCard);
            boardStacks.Add(stackData);
            boardAnchoredPositions[rootCard.InstanceId] = anchoredPosition;
        }

        private void AddConsumedCardToTargetStack(CardInstance boardCard, CardInstance consumedCard)
        {
            if (boardCard == null || consumedCard == null)
                return;

            CardStackViewData stackData = FindStackData(boardCard);
            if (stackData == null)
                return;

            if (!stackData.Cards.Contains(consumedCard))
                stackData.Cards.Add(consumedCard);
        }

        /// <summary>
        /// Falls back to the clicked card when it belongs to no stack, or when its stack's root is
        /// no longer on the board.
        /// </summary>
        private CardInstance ResolveStackTargetCard(UIFarmCard targetView)
        {
            if (targetView?.CardInstance == null)
                return null;

            CardStackViewData stackData = FindStackData(targetView.CardInstance);
            if (stackData == null)
                return targetView.CardInstance;

            return FindBoardCardByInstanceId(stackData.RootInstanceId) ?? targetView.CardInstance;
        }

        /// <summary>
        /// Linear search by id over the session's board cards. Blank ids and a missing board list
        /// return null.
        /// </summary>
        private CardInstance FindBoardCardByInstanceId(string instanceId)
        {
            if (session?.BoardCards == null || string.IsNullOrWhiteSpace(instanceId))
                return null;

            foreach (CardInstance card in session.BoardCards)
            {
                if (card?.InstanceId == instanceId)
                    return card;
            }

            return null;
        }

        /// <summary>
        /// Returns the first stack whose card list holds the card. Matching follows List.Contains,
        /// so it uses the card type's equality.
        /// </summary>
        private CardStackViewData FindStackData(CardInstance card)
        {
            if (card == null)
                return null;

            foreach (CardStackViewData stackData in boardStacks)
            {
                if (stackData.Contains(card))
                    return stackData;
            }

            return null;
        }

        private void RefreshBoardStacks(UIFarmCardZone boardZone)
        {
            // Old stack objects go first. This means a board zone without a stack prefab ends up
            // showing no stacks.
            ClearSpawnedStacks();

            if (boardZone?.CardStackPrefab == null)
                return;

            // Stacks whose root card has left the board are dropped, so they are not drawn with
            // stale cards.
            boardStacks.RemoveAll(stackData => FindBoardCardByInstanceId(stackData.RootInstanceId) == null);
            // Board cards placed by other means, such as a restored session, are given a stack and
            // a position here.
            SyncBoardStacksFromSession(boardZone);
            // Stacks are parented to the zone's card container when one is set, and to the zone
            // itself otherwise.
            Transform parent = boardZone.CardContainer != null ? boardZone.CardContainer : boardZone.transform;
            foreach (CardStackViewData stackData in boardStacks)
            {
                // Card lists are rebuilt from the session just before drawing, so ingredients
                // added by a stack action appear without extra bookkeeping.
                SyncStackWithPotContents(stackData);
                UICardStack stack = Instantiate(boardZone.CardStackPrefab, parent);
                stack.Setup(stackData.RootInstanceId, stackData.Cards, this);
                RectTransform stackRect = stack.RectTransform;
                // A stack with no saved position keeps wherever the prefab puts it.
                if (stackRect != null && boardAnchoredPositions.TryGetValue(stackData.RootInstanceId, out Vector2 position))
                {
                    stackRect.anchoredPosition = position;
                    // Pending canvas updates are forced so the new stack is current before
                    // AlignPrimaryCardCenterTo uses it. The saved value is the primary card's
                    // centre, so it is applied to that card rather than only to the stack pivot.
                    Canvas.ForceUpdateCanvases();
                    stack.AlignPrimaryCardCenterTo(parent as RectTransform, position);
                }

                spawnedStacks.Add(stack);
            }
        }

        private void SyncBoardStacksFromSession(UIFarmCardZone boardZone)
        {
            if (session?.BoardCards == null)
                return;

            // The index is the card's place in the session's board list. It feeds the default
            // layout, so only the first card gets the centre.
            for (int i = 0; i < session.BoardCards.Count; i++)
            {
                CardInstance card = session.BoardCards[i];
                if (card == null || FindStackData(card) != null)
                    continue;

                CardStackViewData stackData = new CardStackViewData(card.InstanceId);
                stackData.Cards.Add(card);
                boardStacks.Add(stackData);

                // A position already saved, for example by a drag or a drop, is kept. Only new
                // cards get a default.
                if (!boardAnchoredPositions.ContainsKey(card.InstanceId))
                    boardAnchoredPositions[card.InstanceId] = GetDefaultBoardStackPosition(boardZone, i);
            }
        }

        /// <summary>
        /// Index 0 goes to the centre. Later cards sit in a row starting 35% of the container width
        /// left of centre, spaced 120 apart. For a width of 800, startX is -280, so index 1 gives
        /// (-160, 0) and index 2 gives (-40, 0). Without a container, the start is -240 and index 1
        /// gives (-120, 0).
        /// </summary>
        private static Vector2 GetDefaultBoardStackPosition(UIFarmCardZone boardZone, int index)
        {
            if (index == 0)
                return Vector2.zero;

            RectTransform container = boardZone.CardContainer != null ? boardZone.CardContainer : boardZone.transform as RectTransform;
            float startX = container != null ? -container.rect.width * 0.35f : -240f;
            return new Vector2(startX + index * 120f, 0f);
        }

        /// <summary>
        /// The root card always comes first in the list, followed by the session's pot ingredients
        /// in session order. Null ingredients are skipped. If the root has left the board, the list
        /// is left as it was.
        /// </summary>
        private void SyncStackWithPotContents(CardStackViewData stackData)
        {
            CardInstance root = FindBoardCardByInstanceId(stackData.RootInstanceId);
            if (root == null)
                return;

            // The list is cleared so earlier contents don't linger. The stack always mirrors the
            // session.
            stackData.Cards.Clear();
            stackData.Cards.Add(root);

            IReadOnlyList<CardInstance> ingredients = session.GetPotIngredients(root);
            if (ingredients == null)
                return;

            for (int i = 0; i < ingredients.Count; i++)
            {
                CardInstance ingredient = ingredients[i];
                if (ingredient != null)
                    stackData.Cards.Add(ingredient);
            }
        }

        /// <summary>
        /// Destroyed objects may already read as null, so they are skipped. The list is emptied
        /// either way.
        /// </summary>
        private void ClearSpawnedStacks()
        {
            foreach (UICardStack stack in spawnedStacks)
            {
                if (stack != null)
                    Destroy(stack.gameObject);
            }

            spawnedStacks.Clear();
        }

        private void ResetBoardViewState()
        {
            ClearSpawnedStacks();
            boardStacks.Clear();
            boardAnchoredPositions.Clear();
        }

        /// <summary>
        /// Saves a stack's current place after it moves. The primary card's centre in the board
        /// container is preferred, because that is the point RefreshBoardStacks aligns back to. The
        /// stack's own anchored position is the fallback.
        /// </summary>
        public void SetBoardStackPosition(string rootInstanceId, UICardStack stack)
        {
            if (string.IsNullOrWhiteSpace(rootInstanceId) || stack == null)
                return;

            UIFarmCardZone boardZone = FindZone(UIFarmCardZoneType.Board);
            // The card container is used when set, otherwise the board zone's own transform. If
            // there is no board zone, container is null and the fallback below is used.
            RectTransform container = boardZone?.CardContainer != null ? boardZone.CardContainer : boardZone?.transform as RectTransform;
            if (container != null && stack.TryGetPrimaryCardCenterIn(container, out Vector2 primaryCardCenter))
            {
                boardAnchoredPositions[rootInstanceId] = primaryCardCenter;
                return;
            }

            RectTransform rect = stack.RectTransform;
            if (rect != null)
                boardAnchoredPositions[rootInstanceId] = rect.anchoredPosition;
        }

        /// <summary>
        /// Stores a position as given, with no conversion. The caller must supply it in the board
        /// container's local space.
        /// </summary>
        public void SetBoardStackPosition(string rootInstanceId, Vector2 anchoredPosition)
        {
            if (string.IsNullOrWhiteSpace(rootInstanceId))
                return;

            boardAnchoredPositions[rootInstanceId] = anchoredPosition;
        }

        /// <summary>
        /// Converts the deck button's world position to a screen point, then into the target
        /// rectangle's local space, using the canvas camera for both steps.
        /// </summary>
        public bool TryGetDeckButtonPointIn(RectTransform targetContainer, out Vector2 localPoint)
        {
            localPoint = default;
            if (targetContainer == null || data?.DeckButtonTarget == null)
                return false;

            Vector3 worldPosition = data.DeckButtonTarget.position;
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(GetCanvasCamera(), worldPosition);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(targetContainer, screenPoint, GetCanvasCamera(), out localPoint);
            return true;
        }

        private UIFarmCardZone FindZone(UIFarmCardZoneType zoneType)
        {
            // References are resolved first, because this can be reached before Show or
            // RefreshAll.
            ResolveReferences();
            foreach (UIFarmCardZone zone in cardZones)
            {
                if (zone != null && zone.ZoneType == zoneType)
                    return zone;
            }

            return null;
        }

        /// <summary>
        /// Fills only what is missing. Inactive children are included when searching for zones, so
        /// disabled zones are still found.
        /// </summary>
        private void ResolveReferences()
        {
            if (cardZones == null || cardZones.Length == 0)
                cardZones = GetComponentsInChildren<UIFarmCardZone>(true);

            if (returnAnimationLayer == null)
                returnAnimationLayer = CreateReturnAnimationLayer();
        }

        /// <summary>
        /// Each consumed card's view is cloned in place inside one group. The clones gather into a
        /// ring at the group's centre and then fly together to the deck button. There they shrink
        /// and turn, and the whole group is destroyed on completion.
        /// </summary>
        private void PlayConsumedCardsReturnAnimation(IReadOnlyList<CardInstance> consumedCards)
        {
            if (consumedCards == null || consumedCards.Count == 0)
                return;

            if (data?.DeckButtonTarget == null)
                return;

            PlaySfx(SoundName.SOUND_EFFECT_CARD_FLY);

            ResolveReferences();
            if (returnAnimationLayer == null)
                return;

            GameObject groupObject = new GameObject("ConsumedCards_ReturnGroup", typeof(RectTransform), typeof(CanvasGroup));
            RectTransform group = groupObject.transform as RectTransform;
            group.SetParent(returnAnimationLayer, false);
            // The group starts at the layer's centre with no offset or size. With the layer's
            // pivot at its centre, which is the default for a created layer, layer-local points
            // can be used directly as clone positions.
            group.anchorMin = group.anchorMax = new Vector2(0.5f, 0.5f);
            group.pivot = new Vector2(0.5f, 0.5f);
            group.sizeDelta = Vector2.zero;
            group.anchoredPosition = Vector2.zero;

            List<RectTransform> clones = new List<RectTransform>();
            foreach (CardInstance consumedCard in consumedCards)
            {
                // Cards without a spawned view, such as cards from the hand, are skipped and get
                // no clone.
                UIFarmCard sourceView = FindSpawnedCardView(consumedCard);
                if (sourceView == null)
                    continue;

                UIFarmCard clone = Instantiate(sourceView, group);
                DisableCloneInteraction(clone);

                if (clone.transform is not RectTransform cloneRect)
                    continue;

                cloneRect.anchorMin = cloneRect.anchorMax = new Vector2(0.5f, 0.5f);
                cloneRect.pivot = new Vector2(0.5f, 0.5f);
                // The clone copies the source's world rotation, so it starts exactly over the
                // original.
                cloneRect.localRotation = sourceView.transform.rotation;
                // The group's own scale, the canvas scale among it, is divided out, since the
                // source's world scale already holds it.
                Vector3 groupScale = group.lossyScale;
                cloneRect.localScale = Vector3.Scale(sourceView.transform.lossyScale, new Vector3(1f / groupScale.x, 1f / groupScale.y, 1f / groupScale.z));
                cloneRect.anchoredPosition = WorldToLayerLocal(sourceView.transform.position);
                clones.Add(cloneRect);
            }

            // The group is removed if no card produced a clone, so no empty object is left behind.
            if (clones.Count == 0)
            {
                Destroy(groupObject);
                return;
            }

            Vector2 gatherCenter = Vector2.zero;
            Sequence sequence = DOTween.Sequence().SetTarget(group);
            for (int i = 0; i < clones.Count; i++)
            {
                RectTransform clone = clones[i];
                Vector2 offset = GetGatherOffset(i, clones.Count);
                sequence.Join(clone
                    .DOAnchorPos(gatherCenter + offset, Mathf.Max(0.01f, gatherDuration))
                    .SetEase(gatherEase));
                // Clones fan out between -8 and 8 degrees in list order. Three clones get -8, 0
                // and 8, and a single clone gets 0.
                sequence.Join(clone
                    .DOLocalRotate(new Vector3(0f, 0f, Mathf.Lerp(-8f, 8f, clones.Count == 1 ? 0.5f : i / (float)(clones.Count - 1))), Mathf.Max(0.01f, gatherDuration))
                    .SetEase(gatherEase));
            }

            Vector2 deckLocal = WorldToLayerLocal(data.DeckButtonTarget.position);
            // The flight heading in degrees. Subtracting 90 makes the group's up axis point at the
            // deck. A deck straight above gives 90 - 90 = 0, and a deck to the right gives -90.
            float targetAngle = Mathf.Atan2(deckLocal.y - gatherCenter.y, deckLocal.x - gatherCenter.x) * Mathf.Rad2Deg;
            // Append starts the flight only after every gather tween has ended. The scale and
            // rotation tweens joined to it run over the same flight time.
            sequence
                .Append(group.DOAnchorPos(deckLocal, Mathf.Max(0.01f, flyToDeckDuration))
                    .SetEase(flyEase))
                .Join(group.DOScale(Vector3.one * Mathf.Max(0.01f, endScale), Mathf.Max(0.01f, flyToDeckDuration))
                    .SetEase(flyEase))
                .Join(group.DOLocalRotate(new Vector3(0f, 0f, targetAngle - 90f), Mathf.Max(0.01f, flyToDeckDuration))
                    .SetEase(flyEase))
                .OnComplete(() => Destroy(groupObject));
        }

        /// <summary>
        /// One sprite icon is spawned per harvested fruit at the board stack's primary card. Each
        /// pops in with its own staggered delay and flies to the harvest target while shrinking to
        /// a quarter size. Each icon destroys itself when done.
        /// </summary>
        private void PlayHarvestFruitAnimation(CardInstance boardCard, FruitType fruitType, int fruitCount)
        {
            if (fruitType == FruitType.None || fruitCount <= 0)
                return;

            // Both Data callbacks must be present. Without them the harvest gives sound only.
            if (data?.GetFruitIcon == null || data.GetHarvestTarget == null)
                return;

            // The harvest sound has already been played by TryStack.
            Sprite sprite = data.GetFruitIcon(fruitType);
            RectTransform target = data.GetHarvestTarget();
            if (sprite == null || target == null)
                return;

            ResolveReferences();
            if (returnAnimationLayer == null)
                return;

            // The start point is read before RefreshAll rebuilds the stacks. If the stack is
            // missing, the layer centre is used.
            Vector2 startLocal = ResolveFruitAnimationStartPoint(boardCard);
            Vector2 targetLocal = WorldToLayerLocal(target.position);
            int count = Mathf.Max(1, fruitCount);

            for (int i = 0; i < count; i++)
            {
                GameObject iconObject = new GameObject($"HarvestFruit_{fruitType}", typeof(RectTransform), typeof(CanvasRenderer), typeof(UnityEngine.UI.Image));
                RectTransform iconRect = iconObject.transform as RectTransform;
                iconRect.SetParent(returnAnimationLayer, false);
                iconRect.anchorMin = iconRect.anchorMax = new Vector2(0.5f, 0.5f);
                iconRect.pivot = new Vector2(0.5f, 0.5f);
                iconRect.sizeDelta = fruitIconSize;
                // Icons start on a ring at 0.6 times the gather spread. With four fruits and a
                // spread of 18, they sit 10.8 from the start point at 0, 90, 180 and 270 degrees.
                iconRect.anchoredPosition = startLocal + GetGatherOffset(i, count) * 0.6f;
                iconRect.localScale = Vector3.zero;

                UnityEngine.UI.Image iconImage = iconObject.GetComponent<UnityEngine.UI.Image>();
                iconImage.sprite = sprite;
                iconImage.preserveAspect = true;
                // Icons ignore raycasts so they don't block drags on the board while flying.
                iconImage.raycastTarget = false;

                float delay = Mathf.Max(0f, fruitStagger) * i;
                Sequence sequence = DOTween.Sequence().SetTarget(iconRect).SetDelay(delay);
                sequence
                    .Append(iconRect.DOScale(Vector3.one, Mathf.Max(0.01f, fruitPopDuration)).SetEase(fruitPopEase))
                    .Append(iconRect.DOAnchorPos(targetLocal, Mathf.Max(0.01f, fruitFlyDuration)).SetEase(fruitFlyEase))
                    .Join(iconRect.DOScale(Vector3.one * 0.25f, Mathf.Max(0.01f, fruitFlyDuration)).SetEase(Ease.InQuad))
                    .Join(iconRect.DOLocalRotate(new Vector3(0f, 0f, i % 2 == 0 ? 18f : -18f), Mathf.Max(0.01f, fruitFlyDuration)).SetEase(fruitFlyEase))
                    .OnComplete(() => Destroy(iconObject));
            }
        }

        /// <summary>
        /// The stack is found by any card it holds, so the board card given by the stack result
        /// locates it.
        /// </summary>
        private Vector2 ResolveFruitAnimationStartPoint(CardInstance boardCard)
        {
            UICardStack boardStack = FindSpawnedStack(boardCard);
            if (boardStack != null && boardStack.TryGetPrimaryCardCenterIn(returnAnimationLayer, out Vector2 cardCenter))
                return cardCenter;

            return Vector2.zero;
        }

        /// <summary>
        /// Matches by object identity on the view's card, searching every spawned stack's views in
        /// order.
        /// </summary>
        private UIFarmCard FindSpawnedCardView(CardInstance card)
        {
            if (card == null)
                return null;

            foreach (UICardStack stack in spawnedStacks)
            {
                if (stack == null)
                    continue;

                foreach (UIFarmCard view in stack.SpawnedCards)
                {
                    if (view != null && ReferenceEquals(view.CardInstance, card))
                        return view;
                }
            }

            return null;
        }

        private UICardStack FindSpawnedStack(CardInstance card)
        {
            if (card == null)
                return null;

            foreach (UICardStack stack in spawnedStacks)
            {
                if (stack != null && stack.ContainsCard(card))
                    return stack;
            }

            return null;
        }

        /// <summary>
        /// The clone keeps the original's components. Dragging is turned off, and a CanvasGroup,
        /// added if needed, stops it from taking raycasts or input while it animates.
        /// </summary>
        private void DisableCloneInteraction(UIFarmCard clone)
        {
            if (clone == null)
                return;

            UIFarmCardDragDrop dragDrop = clone.GetComponent<UIFarmCardDragDrop>();
            if (dragDrop != null)
                dragDrop.enabled = false;

            CanvasGroup canvasGroup = clone.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
                canvasGroup = clone.gameObject.AddComponent<CanvasGroup>();

            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }

        /// <summary>
        /// World position is converted to a screen point, then into the animation layer's local
        /// space. Without a layer, this returns the origin.
        /// </summary>
        private Vector2 WorldToLayerLocal(Vector3 worldPosition)
        {
            if (returnAnimationLayer == null)
                return Vector2.zero;

            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(GetCanvasCamera(), worldPosition);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(returnAnimationLayer, screenPoint, GetCanvasCamera(), out Vector2 localPoint);
            return localPoint;
        }

        /// <summary>
        /// Spreads count points evenly on a circle of radius gatherSpread, starting at angle 0. One
        /// or no items get no offset.
        /// </summary>
        private Vector2 GetGatherOffset(int index, int count)
        {
            if (count <= 1)
                return Vector2.zero;

            float angle = (360f / count) * index * Mathf.Deg2Rad;
            float radius = Mathf.Max(0f, gatherSpread);
            return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
        }

        /// <summary>
        /// Stretches a new layer over the whole parent canvas. Placing it last among its siblings
        /// makes it draw above them.
        /// </summary>
        private RectTransform CreateReturnAnimationLayer()
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            Transform parent = canvas != null ? canvas.transform : transform;
            GameObject layerObject = new GameObject("ReturnCardAnimationLayer", typeof(RectTransform));
            RectTransform layer = layerObject.transform as RectTransform;
            layer.SetParent(parent, false);
            layer.anchorMin = Vector2.zero;
            layer.anchorMax = Vector2.one;
            layer.offsetMin = Vector2.zero;
            layer.offsetMax = Vector2.zero;
            layer.SetAsLastSibling();
            return layer;
        }

        /// <summary>
        /// Screen Space Overlay canvases need a null camera for RectTransformUtility conversions.
        /// Other modes use the canvas's world camera.
        /// </summary>
        private Camera GetCanvasCamera()
        {
            Canvas canvas = returnAnimationLayer != null ? returnAnimationLayer.GetComponentInParent<Canvas>() : GetComponentInParent<Canvas>();
            if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return null;

            return canvas.worldCamera;
        }

        /// <summary>
        /// Does nothing when no AudioManager is registered.
        /// </summary>
        private static void PlaySfx(SoundName soundName)
        {
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)soundName);
        }

        /// <summary>
        /// Inputs for Show. DeckButtonTarget is the card group's flight target. The Func fields
        /// supply the fruit icon target and sprites, and the Action fields are notifications raised
        /// after card changes and sales.
        /// </summary>
        public class Data
        {
            public GameplaySession Session;
            public RectTransform DeckButtonTarget;
            public Func<RectTransform> GetHarvestTarget;
            public Func<FruitType, Sprite> GetFruitIcon;
            public Action OnCardsChanged;
            public Action<SellHarvestResult> OnHarvestSold;
        }

        /// <summary>
        /// A board stack keyed by its root card's instance id. The card list holds the root first,
        /// then its ingredients.
        /// </summary>
        private class CardStackViewData
        {
            public readonly string RootInstanceId;
            public readonly List<CardInstance> Cards = new List<CardInstance>();

            public CardStackViewData(string rootInstanceId)
            {
                RootInstanceId = rootInstanceId;
            }

            public bool Contains(CardInstance card)
            {
                return card != null && Cards.Contains(card);
            }
        }
    }
}
