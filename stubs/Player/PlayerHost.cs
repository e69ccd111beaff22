// Part of the Unity stand-in: the player's host. It creates the objects of the boot scene
// "InitGameScene" that the game looks up, ticks the player loop, and runs the typed commands:
// show, click NAME, slide NAME VALUE, drag NAME TARGET (a card, or board), wait SECONDS, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.CoreSystems.SceneSystem;
using JalleVik.Module.UISystem.GameplayCards;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn.Player
{
    public class PlayerHost
    {
        /// <summary>Game time run after each command, so that animations and delays settle.</summary>
        public const float SettleSeconds = 1f;

        private readonly TextWriter output;
        private readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

        public PlayerHost(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Builds the boot scene and runs the loop until the game's init has finished.</summary>
        public void Boot()
        {
            this.CreateBootScene();
            EngineLoop.RunUntil(() => JalleVik.CoreSystems.Init.InitBoostrapper.InitBoostrapper.IsInitCompleted, 60f);
            EngineLoop.RunFor(SettleSeconds * 3f);
        }

        /// <summary>Creates the objects of the boot scene that the game looks up.</summary>
        public void CreateBootScene()
        {
            EngineLoop.Install();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var sounds = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SoundDatabase"));
            sounds.name = "SoundDatabase";
            new GameObject("SceneGroupManager").AddComponent<SceneGroupManager>();
            new GameObject("UIManager").AddComponent<UIManager>();
            new GameObject("GameGlobalBoostrapper").AddComponent<GameGlobalBoostrapper>();
        }

        /// <summary>Runs one typed line; returns false on quit.</summary>
        public bool Execute(string line)
        {
            var words = (line ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            switch (words[0].ToLowerInvariant())
            {
                case "quit":
                    return false;
                case "show":
                    this.Show();
                    return true;
                case "wait" when words.Length == 2 && TryNumber(words[1], out var seconds):
                    EngineLoop.RunFor(seconds);
                    return true;
                case "click" when words.Length == 2:
                    this.Click(words[1]);
                    break;
                case "slide" when words.Length == 3 && TryNumber(words[2], out var value):
                    this.Slide(words[1], value);
                    break;
                case "drag" when words.Length == 3:
                    this.Drag(words[1], words[2]);
                    break;
                default:
                    this.output.WriteLine("? " + line.Trim());
                    return true;
            }
            EngineLoop.RunFor(SettleSeconds);
            return true;
        }

        /// <summary>Prints each screen on view with its texts, buttons, sliders and cards.</summary>
        public void Show() => this.Show(this.output);

        private void Show(TextWriter writer)
        {
            this.named.Clear();
            foreach (var screen in ScreensOnView())
            {
                writer.WriteLine("== " + CleanName(screen.name));
                this.Describe(screen.transform, writer);
            }
        }

        private static IEnumerable<GameObject> ScreensOnView()
        {
            return UIManager.GetUIHandlers().Values
                .Where(handler => handler != null && (handler.GetUIStatus() == UIStatus.SHOWED || handler.GetUIStatus() == UIStatus.SHOWING))
                .Select(handler => handler.GetUIInstance())
                .Where(instance => instance != null && instance.activeInHierarchy)
                .OrderBy(instance => instance.GetComponent<Canvas>()?.sortingOrder ?? 0);
        }

        private void Describe(Transform parent, TextWriter writer)
        {
            foreach (Transform child in parent)
            {
                var group = child.GetComponent<CanvasGroup>();
                if (!child.gameObject.activeInHierarchy || (group != null && group.alpha <= 0f))
                {
                    continue;
                }
                var card = child.GetComponent<UIFarmCard>();
                if (card != null)
                {
                    // A card view with no card is a copy flying back to the deck: not a card on view.
                    if (card.CardInstance != null)
                    {
                        writer.WriteLine("  card " + this.Name(child.gameObject, card.CardInstance.CardId) + CardDetails(card));
                    }
                    continue;
                }
                var image = child.GetComponent<Image>();
                if (image != null && image.sprite != null && image.enabled)
                {
                    writer.WriteLine("  image " + CleanName(child.name) + ": " + image.sprite.name);
                }
                var text = child.GetComponent<TMP_Text>();
                if (text != null && !string.IsNullOrEmpty(text.text))
                {
                    writer.WriteLine("  text " + this.Name(child.gameObject, CleanName(child.name)) + ": " + text.text.Replace("\n", " / "));
                }
                var button = child.GetComponent<Button>();
                if (button != null && button.enabled)
                {
                    writer.WriteLine("  button " + this.Name(child.gameObject, CleanName(child.name)) + (button.interactable ? string.Empty : " (off)"));
                }
                var slider = child.GetComponent<Slider>();
                if (slider != null)
                {
                    writer.WriteLine("  slider " + this.Name(child.gameObject, CleanName(child.name)) + " = " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
                }
                this.Describe(child, writer);
            }
        }

        private static string CardDetails(UIFarmCard card)
        {
            var stack = card.GetComponentInChildren<TMP_Text>();
            return stack != null && !string.IsNullOrEmpty(stack.text) ? " (" + card.CardInstance.Zone + ", " + stack.text.Replace("\n", " / ") + ")" : " (" + card.CardInstance.Zone + ")";
        }

        private string Name(GameObject target, string baseName)
        {
            var name = baseName;
            for (var i = 2; this.named.ContainsKey(name) && this.named[name] != target; i++)
            {
                name = baseName + "#" + i;
            }
            this.named[name] = target;
            return name;
        }

        private static string CleanName(string name) => name.Replace("(Clone)", string.Empty).Trim().Replace(' ', '_');

        private GameObject Find(string name)
        {
            if (!this.named.TryGetValue(name, out var known) || known == null || !known.activeInHierarchy)
            {
                this.Show(TextWriter.Null);
            }
            if (this.named.TryGetValue(name, out var found) && found != null && found.activeInHierarchy)
            {
                return found;
            }
            this.output.WriteLine("no " + name + " on view");
            return null;
        }

        private void Click(string name)
        {
            var target = this.Find(name);
            if (target == null)
            {
                return;
            }
            // Unity's event system reaches an object by raycasting at the pointer, so a covered or
            // non-raycast target receives nothing there. Here the named object gets the events
            // directly, wherever it lies.
            var eventData = new PointerEventData(EventSystem.current) { position = Centre(target), button = PointerEventData.InputButton.Left };
            Handler<IPointerDownHandler>(target)?.OnPointerDown(eventData);
            Handler<IPointerUpHandler>(target)?.OnPointerUp(eventData);
            var handler = Handler<IPointerClickHandler>(target);
            if (handler == null)
            {
                this.output.WriteLine(name + " takes no click");
                return;
            }
            handler.OnPointerClick(eventData);
        }

        private void Slide(string name, float value)
        {
            var slider = this.Find(name)?.GetComponent<Slider>();
            if (slider == null)
            {
                this.output.WriteLine(name + " is no slider");
                return;
            }
            slider.value = value;
        }

        /// <summary>
        /// Presses on the card, moves the pointer to the target in a few frames and lets go, calling
        /// the drag handlers as the event system does.
        /// </summary>
        private void Drag(string name, string targetName)
        {
            var source = this.Find(name);
            var target = targetName == "board" ? BoardZone() : this.Find(targetName);
            if (source == null || target == null)
            {
                return;
            }
            var start = Centre(source);
            var end = targetName == "board" ? FreeBoardPoint(target, source) : Centre(target);
            var eventData = new PointerEventData(EventSystem.current) { position = start, button = PointerEventData.InputButton.Left };
            eventData.pointerPressRaycast = new RaycastResult { gameObject = source };
            Handler<IPointerDownHandler>(source)?.OnPointerDown(eventData);
            // Unity's event system picks the object by its IDragHandler and sends begin, drag and
            // end to it. It sends OnInitializePotentialDrag first, and OnBeginDrag only once the
            // pointer passes the drag threshold. Here no OnInitializePotentialDrag is sent, and
            // OnBeginDrag comes before any move. OnDrag and OnEndDrag reach only the behaviour
            // that is also the IBeginDragHandler found.
            var dragged = Handler<IBeginDragHandler>(source);
            dragged?.OnBeginDrag(eventData);
            const int steps = 5;
            for (var i = 1; i <= steps; i++)
            {
                var next = Vector2.Lerp(start, end, i / (float)steps);
                eventData.delta = next - eventData.position;
                eventData.position = next;
                eventData.pointerCurrentRaycast = TopHit(eventData, source);
                (dragged as IDragHandler)?.OnDrag(eventData);
                EngineLoop.Tick();
            }
            (dragged as IEndDragHandler)?.OnEndDrag(eventData);
            // On release, Unity's input module sends pointer up first, then OnDrop to the object
            // under the pointer, then end drag. Here end drag came first, and no OnDrop is sent.
            Handler<IPointerUpHandler>(source)?.OnPointerUp(eventData);
        }

        /// <summary>
        /// The handler that the event system picks: the first enabled behaviour on the object or
        /// its parents that takes the event.
        /// </summary>
        private static T Handler<T>(GameObject start) where T : class
        {
            // Unity's ExecuteEvents also stops at the first object up the parents that has an
            // active, enabled handler. It then calls every such component on that object, not only
            // the first.
            for (var node = start.transform; node != null; node = node.parent)
            {
                foreach (var component in node.GetComponents<T>())
                {
                    if (component is Behaviour behaviour && behaviour.isActiveAndEnabled)
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        private static RaycastResult TopHit(PointerEventData eventData, GameObject dragged)
        {
            var hits = new List<RaycastResult>();
            EventSystem.current?.RaycastAll(eventData, hits);
            return hits.FirstOrDefault(hit => hit.gameObject != null && !hit.gameObject.transform.IsChildOf(dragged.transform));
        }

        private static GameObject BoardZone()
        {
            var zone = UnityEngine.Object.FindObjectsOfType<UIFarmCardZone>().FirstOrDefault(z => z.ZoneType == UIFarmCardZoneType.Board && z.gameObject.activeInHierarchy);
            return zone == null ? null : (zone.CardContainer != null ? zone.CardContainer.gameObject : zone.gameObject);
        }

        /// <summary>
        /// Where a player drops a card on the board: its centre while that is free, else the
        /// nearest point, in steps of a card's size, where the card fits on the board and covers
        /// nothing that lies there, so every card placed stays in reach.
        /// </summary>
        private static Vector2 FreeBoardPoint(GameObject board, GameObject card)
        {
            var area = ScreenRect(board.transform as RectTransform);
            var size = (card.transform as RectTransform).rect.size;
            var step = size + new Vector2(20f, 20f);
            var covered = board.GetComponentsInChildren<RectTransform>().Where(r => r.gameObject != board).Select(ScreenRect).ToList();
            var columns = (int)(area.width / step.x);
            var rows = (int)(area.height / step.y);
            var free = Enumerable.Range(-columns, 2 * columns + 1)
                .SelectMany(i => Enumerable.Range(-rows, 2 * rows + 1).Select(j => new Rect(area.center.x + i * step.x - size.x / 2f, area.center.y + j * step.y - size.y / 2f, size.x, size.y)))
                .Where(spot => spot.xMin >= area.xMin && spot.xMax <= area.xMax && spot.yMin >= area.yMin && spot.yMax <= area.yMax)
                .Where(spot => !covered.Any(other => spot.xMin < other.xMax && spot.xMax > other.xMin && spot.yMin < other.yMax && spot.yMax > other.yMin))
                .OrderBy(spot => (spot.center - area.center).sqrMagnitude);
            return free.Select(spot => spot.center).DefaultIfEmpty(area.center).First();
        }

        private static Rect ScreenRect(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float xMin = corners.Min(c => c.x), yMin = corners.Min(c => c.y);
            return new Rect(xMin, yMin, corners.Max(c => c.x) - xMin, corners.Max(c => c.y) - yMin);
        }

        private static Vector2 Centre(GameObject target)
        {
            return target.transform is RectTransform rect ? ScreenRect(rect).center : (Vector2)target.transform.position;
        }

        private static bool TryNumber(string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
