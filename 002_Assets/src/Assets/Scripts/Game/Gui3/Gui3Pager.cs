/*
 * Shows PagerMessageEvent messages one at a time on a Text, driven by a four-state machine.
 * PagerMessage stores the first message in _data or queues later ones, and starts TurningIn when
 * the pager is Hidden. TurningIn leads straight to Displayed, which animates _data according to
 * its type, either typing words or scrolling a console-style script through WriteToPager; both
 * paths end in TurningOut. TurnOut hides the pager, clears _data and the text, and dequeues the
 * next message to start the cycle again. _state, _data and _messages are serialized, and
 * OnDeserialized re-enters the saved state.
 */
using Assets.Scripts.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Gui3
{
    public class Gui3Pager : GameBaseBehaviour
    {
        /// <summary>
        /// Default delay in seconds between typed lines or words.
        /// </summary>
        private const float ANIM_TIME = 0.1f;
        /// <summary>
        /// Number of text rows visible at once. WriteToPager scrolls past it, and objective updates
        /// pad shorter messages up to it.
        /// </summary>
        private const int MAX_LINES = 4;

        public GameObject Pager;
        public Text Text;

        /// <summary>
        /// Saved with the level so that OnDeserialized can resume the same state.
        /// </summary>
        [SerializeThis]
        private PagerState _state;

        /// <summary>
        /// The message currently shown. Null means none, and the next incoming message is stored
        /// here instead of being queued.
        /// </summary>
        [SerializeThis]
        private PagerMessageEvent _data;

        /// <summary>
        /// Messages waiting behind _data, which TurnOut takes in arrival order.
        /// </summary>
        [SerializeThis]
        private Queue<PagerMessageEvent> _messages;

        /// <summary>
        /// Hidden and Displayed are resting states. TurningIn and TurningOut each start a coroutine
        /// that moves on at once to Displayed or Hidden.
        /// </summary>
        public enum PagerState
        {
            Hidden,
            Displayed,
            TurningIn,
            TurningOut
        }

        private void Start()
        {
            EventManager.Register<UpdateGuiVisibilityEvent>(UpdateGuiVisibilityEventHandler);
            EventManager.Register<PagerMessageEvent>(PagerMessage);

            if (Text == null)
            {
                Text = GetComponentInChildren<Text>();
            }
            Text.text = string.Empty;

            // When loading a save, the reset to Hidden is skipped, and OnDeserialized re-enters
            // the saved state instead.
            if (this.IsBeingDeserialized())
            {
                return;
            }

            ChangeState(PagerState.Hidden);
            UpdateGuiVisibilityEventHandler(null);
        }

        private void OnDestroy()
        {
            EventManager.Unregister<UpdateGuiVisibilityEvent>(UpdateGuiVisibilityEventHandler);
            EventManager.Unregister<PagerMessageEvent>(PagerMessage);
        }

        protected override void Awake()
        {
            base.Awake();
            _messages = new Queue<PagerMessageEvent>();
        }

        private void OnDeserialized()
        {
            // Re-entering a saved Displayed state restarts the current message's animation from
            // its first line.
            ChangeState(_state);
            UpdateGuiVisibilityEventHandler(null);
        }

        private void UpdateGuiVisibilityEventHandler(UpdateGuiVisibilityEvent data)
        {
            // Only Displayed and TurningIn show the pager, and the game-wide flags below can still
            // hide it.
            bool show = _state == PagerState.Displayed || _state == PagerState.TurningIn;

            if (GameManager.Instance.CinematicsDisplayed
                || GameManager.Instance.MenuDisplayed
                || GameManager.Instance.LevelFinishedDisplayed
                || !GameManager.Instance.AllowGUI)
            {
                show = false;
            }

            if (Pager == null)
            {
                // Falls back to the first child when Pager is not assigned.
                Pager = transform.GetChild(0).gameObject;
            }

            Pager.gameObject.SetActive(show);
        }

        private void ChangeState(PagerState newState)
        {
            // _state is set before acting, so the visibility check and coroutines below see the
            // new state.
            _state = newState;

            switch (newState)
            {
                case PagerState.Hidden:
                    UpdateGuiVisibilityEventHandler(null);
                    break;
                case PagerState.Displayed:
                    FormatMessage();
                    break;
                case PagerState.TurningIn:
                    UpdateGuiVisibilityEventHandler(null);
                    // TurnIn runs up to its first yield inside this call, so the state is already
                    // Displayed when ChangeState returns.
                    StartCoroutine(TurnIn());
                    break;
                case PagerState.TurningOut:
                    StartCoroutine(TurnOut());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        private void FormatMessage()
        {
            if (Text == null)
            {
                Text = GetComponentInChildren<Text>();
            }

            // Every branch ends by switching to TurningOut after its last pause, which is what
            // frees the pager for the next queued message.
            switch (_data.MessageType)
            {
                case PagerMessageType.ObjectiveUpdate:
                    StartCoroutine(SetDataObjectiveUpdate());
                    break;
                case PagerMessageType.GameSaved:
                    StartCoroutine(SetDataGameSaved());
                    break;
                case PagerMessageType.WoblingSaved:
                    StartCoroutine(SetDataWoblingSaved());
                    break;
                case PagerMessageType.PuzzleSolved:
                    SetDataPuzzleSolved();
                    break;
                case PagerMessageType.EnemyDestroyed:
                    SetDataEnemyDestroyed();
                    break;
                case PagerMessageType.Other:
                    StartCoroutine(SetDataOther());
                    break;
                case PagerMessageType.Countdown:
                    StartCoroutine(SetDataCountdown());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void PagerMessage(PagerMessageEvent data)
        {
            if (_data == null)
            {
                _data = data;
            }
            else
            {
                // A new Countdown replaces any Countdown still waiting in the queue and keeps the
                // other messages in order. For example, queue [Other, Countdown A] plus Countdown
                // B becomes [Other, Countdown B]. A Countdown already shown in _data is not
                // affected.
                if (data.MessageType == PagerMessageType.Countdown)
                {
                    Queue<PagerMessageEvent> messages = new Queue<PagerMessageEvent>();
                    foreach (var m in _messages)
                    {
                        if (m.MessageType != PagerMessageType.Countdown)
                        {
                            messages.Enqueue(m);
                        }
                    }
                    _messages = messages;
                }

                _messages.Enqueue(data);
            }

            // In any other state the message waits in the queue until TurnOut dequeues it.
            if (_state == PagerState.Hidden)
            {
                ChangeState(PagerState.TurningIn);
            }
        }

        private IEnumerator SetDataObjectiveUpdate()
        {
            List<string> lines = new List<string>(20) {
                "SELLERIO " + Language.Get("PAGER_CONSOLE_INIT_SEQUENCE"),
                "C000 8E 00 70 " + Language.Get("PAGER_START_UPLINK"),
                "C003 86 13 INITA ",
                "C005 B7 80 ",
                "C00D 7E C0 F1 JMP SINGON",
                "******************************",
                "* " + Language.Get("PAGER_OBJECTIVE_UPDATED"),
                "******************************"
            };

            // Splits on newlines only, and each piece becomes one pager row.
            var text = _data.Message.Split(new char[] { '\n' });

            // Pad message to the needed minimum if fits
            for (int i = text.Length; i < MAX_LINES; i++)
            {
                // Runs MAX_LINES minus the row count times, so padding comes before the message.
                // For example, a 1-line message gets three '>>' rows first.
                lines.Add(">>");
            }

            for (int i = 0; i < text.Length; i++)
            {
                lines.Add(text[i]);
            }

            lines.Add("C019 24 FA ACC 500 #$0F");
            lines.Add("C034 39");
            lines.Add("C035 7E C0 CTRL " + Language.Get("PAGER_RETURN_CONTROL_LOOP"));

            // Holds one pause per header line: 0.3s after the first, ANIM_TIME for the next six,
            // and 1.5s after the closing banner.
            var timesF = new List<float> {
                0.3f, ANIM_TIME,  ANIM_TIME, ANIM_TIME, ANIM_TIME, ANIM_TIME, ANIM_TIME, 1.5f
            };

            // Adds a pause for every message row except the last, padded rows included. The
            // TimeOut added next is the pause after the last row. For example, with 4 rows, 3
            // entries fill indices 8 to 10 and TimeOut lands at index 11, matching the last
            // message line.
            for (int i = 1; i < Math.Max(text.Length, MAX_LINES); i++)
            {
                timesF.Add(ANIM_TIME);
            }

            timesF.Add(_data.TimeOut);
            timesF.Add(ANIM_TIME);
            timesF.Add(0.2f);
            timesF.Add(ANIM_TIME);
            timesF.Add(0.2f);
            timesF.Add(ANIM_TIME);

            // Waits for the nested coroutine, and WriteToPager itself switches to TurningOut at
            // the end.
            yield return StartCoroutine(WriteToPager(lines.ToArray(), timesF.ToArray()));
        }

        private IEnumerator SetDataGameSaved()
        {
            Text.text = string.Empty;
            yield return new WaitForSeconds(ANIM_TIME);

            // Words are typed one per ANIM_TIME, each with a trailing space and with no row limit
            // or scrolling. The text then stays for TimeOut seconds.
            var words = _data.Message.Split(new char[] { ' ' });

            foreach (var word in words)
            {
                Text.text += word + " ";
                yield return new WaitForSeconds(ANIM_TIME);
            }

            yield return new WaitForSeconds(_data.TimeOut);
            ChangeState(PagerState.TurningOut);
        }

        private IEnumerator SetDataWoblingSaved()
        {
            string[] lines = {
                "SELLERIO " + Language.Get("PAGER_CONSOLE_INIT_SEQUENCE"),
                "C000 8E 00 70 " + Language.Get("PAGER_START_UPLINK"),
                "C003 86 13 INITA ",
                "C005 B7 80 ",
                "C00D 7E C0 F1 JMP SINGON",
                "******************************",
                "* " + Language.Get("PAGER_WOBLING_ESC_SEQUENCE"),
                "* " + Language.Get("PAGER_AWARDING") + " +500 " + Language.Get("PAGER_SCORE"),
                "******************************",
                "C019 24 FA ACC 500 #$0F",
                "C034 39",
                "C035 7E C0 CTRL " + Language.Get("PAGER_RETURN_CONTROL_LOOP")
            };
            // The 5s entry is the pause after the closing asterisk banner, which holds the award
            // lines on screen.
            float[] times = { ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME, ANIM_TIME, 5f, ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME };

            yield return StartCoroutine(WriteToPager(lines, times));

        }

        private void SetDataPuzzleSolved()
        {
            string[] lines = {
                "SELLERIO " + Language.Get("PAGER_CONSOLE_INIT_SEQUENCE"),
                "C000 8E 00 70 " + Language.Get("PAGER_START_UPLINK"),
                "C003 86 13 INITA ",
                "C005 B7 80 ",
                "C00D 7E C0 F1 JMP SINGON",
                "****************************",
                "* " + Language.Get("PAGER_PUZZLE_SEQUENCE_COMPLETE"),
                "* " + Language.Get("PAGER_AWARDING") + " " + 500.ToString() + " " + Language.Get("PAGER_SCORE"),
                "****************************",
                "C019 24 FA ACC 500 #$0F",
                "C034 39",
                "C035 7E C0 CTRL " + Language.Get("PAGER_RETURN_CONTROL_LOOP")
            };
            float[] times = { ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME, ANIM_TIME, 5f, ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME };

            // Starts without waiting, and WriteToPager still ends in TurningOut on its own.
            StartCoroutine(WriteToPager(lines, times));
        }

        private void SetDataEnemyDestroyed()
        {
            string[] lines = {
                "SELLERIO " + Language.Get("PAGER_CONSOLE_INIT_SEQUENCE"),
                "C000 8E 00 70 " + Language.Get("PAGER_START_UPLINK"),
                "C003 86 13 INITA ",
                "C005 B7 80 ",
                "C00D 7E C0 F1 JMP SINGON",
                "****************************",
                "* " + Language.Get("PAGER_ENEMY_DESTROYED"),
                "* " + Language.Get("PAGER_AWARDING") + " " + 500.ToString() + " " + Language.Get("PAGER_SCORE"),
                "****************************",
                "C019 24 FA ACC 500 #$0F",
                "C034 39",
                "C035 7E C0 CTRL " + Language.Get("PAGER_RETURN_CONTROL_LOOP")
            };
            float[] times = { ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME, ANIM_TIME, 5f, ANIM_TIME, 0.2f, ANIM_TIME, 0.2f, ANIM_TIME };

            StartCoroutine(WriteToPager(lines, times));
        }

        private IEnumerator SetDataOther()
        {
            Text.text = string.Empty;
            yield return new WaitForSeconds(ANIM_TIME);

            var words = _data.Message.Split(new char[] { ' ' });

            foreach (var word in words)
            {
                Text.text += word + " ";
                yield return new WaitForSeconds(ANIM_TIME);
            }

            yield return new WaitForSeconds(_data.TimeOut);
            ChangeState(PagerState.TurningOut);
        }

        private IEnumerator SetDataCountdown()
        {
            Text.text = string.Empty;
            yield return new WaitForSeconds(ANIM_TIME);

            var words = _data.Message.Split(new char[] { ' ' });

            foreach (var word in words)
            {
                Text.text += word + " ";
                yield return new WaitForSeconds(ANIM_TIME);
            }

            yield return new WaitForSeconds(_data.TimeOut);
            ChangeState(PagerState.TurningOut);
        }

        private IEnumerator WriteToPager(string[] lines, float[] times)
        {
            Text.text = string.Empty;
            // Short scripts are typed top to bottom with a newline after each line, pausing
            // times[i] after line i.
            if (lines.Length <= MAX_LINES)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Text.text += lines[i] + "\n";
                    yield return new WaitForSeconds(times[i]);
                }
            }
            else
            {
                // Longer scripts first fill MAX_LINES rows, with newlines placed between rows
                // rather than after them.
                for (int i = 0; i < MAX_LINES; i++)
                {
                    if (i >= 1)
                    {
                        Text.text += "\n";
                    }
                    Text.text += lines[i];
                    yield return new WaitForSeconds(times[i]);
                }
                for (int i = MAX_LINES; i < lines.Length; i++)
                {
                    Text.text = string.Empty;
                    for (int j = i - MAX_LINES + 1; j < i + 1; j++)
                    {
                        Text.text += lines[j] + "\n";
                    }
                    yield return new WaitForSeconds(times[i]);
                }
            }

            ChangeState(PagerState.TurningOut);
        }

        /// <summary>
        /// Moves straight to Displayed; the yield only makes this a coroutine.
        /// </summary>
        private IEnumerator TurnIn()
        {
            ChangeState(PagerState.Displayed);

            yield return null;
        }

        private IEnumerator TurnOut()
        {
            // Hidden is set first, so the pager deactivates before any next message turns it back
            // in.
            ChangeState(PagerState.Hidden);

            _data = null;
            Text.text = string.Empty;

            // An empty queue leaves the pager Hidden with no current message, so the next
            // PagerMessage fills _data directly.
            if (_messages.Count > 0)
            {
                _data = _messages.Dequeue();
                ChangeState(PagerState.TurningIn);
            }

            yield return null;
        }
    }
}
