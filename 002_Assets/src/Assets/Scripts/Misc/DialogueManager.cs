/*
 * Plays scripted dialogues. DialogueDirector is triggered with a script index and walks that
 * DialogueScript's lines in order. Each line shows on its speaker's DialogueDisplay for the line's
 * timeout, while DialogueSpeakersAudio supplies the speaker's audio source. Around the lines it
 * can block player control, turn on the cinematics camera and focus the camera, then undo these
 * and fire a post-dialogue trigger. A CinematicCancelledEvent during a cancellable dialogue stops
 * the coroutine and does the cleanup early. DialogueDisplay reveals text as random 0/1 characters
 * that turn into the real words from left to right.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Scripts.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Dialogues
{
    [System.Serializable]
    public struct DialogueLine
    {
        public SpeakerName Speaker;

        public string DialogueLineText;

        public string DialogueLineTextLocalized
        {
            get
            {
                // Text that begins with a key pattern such as L01_D02_L03 is looked up as a
                // localization key; any other text is shown as written.
                if (Regex.IsMatch(DialogueLineText,"^L[0-9]{2}_D[0-9]{2}_L[0-9]{2}"))
                {
                    return Language.Get(DialogueLineText);
                }
                else
                {
                    return DialogueLineText;
                }
            }            
        }

        /// <summary>
        /// Seconds the line stays up; the director waits this long before moving to the next line.
        /// </summary>
        public float DialogueLineTimeout;
    }
        
    [System.Serializable]
    public class DialogueScript : GameBaseBehaviour, IEnableable
    {
        public string DialogueName;
        public bool Enabled = true;
        public bool IsEnabled { get { return Enabled; } set { Enabled = value; } }

        public List<DialogueLine> Lines = new List<DialogueLine>();

        public bool UseCinematics = true;
        public bool CanBeSkipped = true;

        public bool CameraCharacterFocus;
        /// <summary>
        /// Indexed by line number; a line without an entry gets a zero offset.
        /// </summary>
        public List<Vector3> CameraCharacterFocusOffsets = new List<Vector3>();
        
        public bool CameraObjectFocus;
        public Transform CameraObjectTarget;
        public Vector3 CameraObjectFocusOffset = Vector3.zero;

        public bool UnfocusCameraOnEnd = true;

        public Triggerable PostDialogueTrigger;
        public int PostDialogueTriggerState; 
    }


    public class DialogueDisplay : GameBaseBehaviour
    {
        public bool RotationLocked;
        public bool FaceCamera;
        public Canvas DialogueCanvas;
        public Text DialogueHeader;
        public Text DialogueText;

        private string _line;

        private Coroutine _displayCoroutine;
        private AudioSource _audioSource;

        void Start()
        {
            // The canvas starts hidden; ShowLine reveals it and Close hides it.
            DialogueCanvas.gameObject.SetActive(false);
        }

        void LateUpdate()
        {
            if (LevelSerializer.IsDeserializing)
            {
                return;
            }

            // RotationLocked takes priority over FaceCamera. Facing zeroes the vertical component,
            // so the display turns only around the vertical axis.
            if (RotationLocked)
            {
                CachedTransform.rotation = Quaternion.identity;
            }
            else if (FaceCamera)
            {
                var look = Singleton<GameManager>.Instance.ActiveCamera.CachedTransform.position - CachedTransform.position;
                CachedTransform.rotation = Quaternion.LookRotation(look.SetY(0));
            }
        }

        public void ShowLine(string line, float dialogueLineTimeout, AudioSource speakersAudioSource)
        {
            DialogueCanvas.gameObject.SetActive(true);
            _line = line;
            _audioSource = speakersAudioSource;
            // The coroutine handle is kept so Close can stop a reveal still in progress.
            _displayCoroutine = StartCoroutine(WordByWord());
        }

        IEnumerator WordByWord()
        {
            StringBuilder builder = new StringBuilder();
            // Asterisks become line breaks. Words are split on spaces; coded receives scrambled
            // copies and original keeps the real words.
            string newline = _line.Replace("*", "\n");

            string[] coded = newline.Split(' ');
            string[] original = newline.Split(' ');

            for (int i = 0; i < coded.Length; i++)
            {
                char[] word = coded[i].ToCharArray();
                for (int j = 0; j < word.Length; j++)
                {
                    // Each visible character becomes 0 or 1 at random, so a scrambled word keeps
                    // its length and its line breaks.
                    if (word[j] != '\n' && word[j] != ' ')
                    {
                        if (Random.value > 0.5f)
                        {
                            word[j] = '0';
                        }
                        else
                        {
                            word[j] = '1';
                        }
                    }
                }

                coded[i] = new string(word);
                builder.Append(coded[i]);
                builder.Append(" ");
            }

            DialogueText.text = builder.ToString();

            yield return new WaitForSeconds(0.16f);


            // Step j shows words 0..j in clear and the rest scrambled. A three-word line therefore
            // takes three 0.08 s steps after the initial 0.16 s of fully scrambled text.
            for (int j = 0; j < coded.Length; j++)
            {
                builder.Clear();
                for (int i = 0; i < coded.Length; i++)
                {
                    if (i <= j)
                    {
                        builder.Append(original[i]);
                        builder.Append(" ");
                    }
                    else
                    {
                        builder.Append(coded[i]);
                        builder.Append(" ");
                    }
                }

                DialogueText.text = builder.ToString();

                yield return new WaitForSeconds(0.08f);
            }
        }

        internal void Close()
        {
            if (_displayCoroutine != null)
            {
                StopCoroutine(_displayCoroutine);
            }
            DialogueCanvas.gameObject.SetActive(false);
        }
    }


    public class DialogueDirector : Triggerable
    {
        private readonly Dictionary<SpeakerName, AudioSource> _speakersAudioSources = new Dictionary<SpeakerName, AudioSource>();

        public List<DialogueSpeaker> Speakers = new List<DialogueSpeaker>();

        public DialogueScript[] Scripts;

        /// <summary>
        /// True only while StartDialogue is running its lines; it gates whether a cancel event has
        /// any effect.
        /// </summary>
        private bool _cancellable;

        /// <summary>
        /// Index and coroutine of the most recently started dialogue, which CinematicCancelled
        /// stops and cleans up.
        /// </summary>
        private int _lastDialogueID;
        private IEnumerator _lastDialogue;

        public DialogueSpeakersAudio SpeakersAudio;

        protected void Start()
        {
            EventManager.Register<CinematicCancelledEvent>(CinematicCancelled);
        }

        /// <summary>
        /// Unregistering stops the event manager from calling back into a destroyed director.
        /// </summary>
        protected void OnDestroy()
        {
            EventManager.Unregister<CinematicCancelledEvent>(CinematicCancelled);
        }

        void CinematicCancelled(CinematicCancelledEvent data)
        {
            if (!_cancellable)
            {
                return;
            }

            SpeakersAudio.StopAll();

            // Cleared before the cleanup, so a second cancel event does nothing.
            _cancellable = false;

            StopCoroutine(_lastDialogue);

            var dialogue = Scripts[_lastDialogueID];

            // Which line was showing is not tracked, so every display whose speaker appears in the
            // script is closed.
            foreach (var line in dialogue.Lines)
            {
                for (int i = 0; i < Speakers.Count; i++)
                {
                     if (Speakers[i].Speaker == line.Speaker)
                     {
                        Speakers[i].Display.Close();
                     }    
                }
            }
            
            if (dialogue.UnfocusCameraOnEnd)
            {                
                if (dialogue.CameraCharacterFocus || dialogue.CameraObjectFocus)
                {
                    Singleton<GameManager>.Instance.UnfocusCamera();
                }
            }

            Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByDialogue = false;

            if (dialogue.PostDialogueTrigger != null)
            {
                StartCoroutine(PostDialogueAction(dialogue));
            }
        }

        /// <summary>
        /// Runs the post-dialogue trigger half a second after a cancel, rather than in the same
        /// frame.
        /// </summary>
        IEnumerator PostDialogueAction(DialogueScript dialogue)
        {
            yield return new WaitForSeconds(0.5f);
            dialogue.PostDialogueTrigger.Trigger(dialogue.PostDialogueTriggerState, null);
            yield return null;

        }

  
        protected override bool DoTrigger(int triggerState, GameObject sender)
        {
            // triggerState indexes Scripts directly. A disabled script is ignored, but the trigger
            // still reports success.
            var dialogue = Scripts[triggerState];
            if (dialogue.IsEnabled)
            {
                _lastDialogueID = triggerState;
                _lastDialogue = StartDialogue(triggerState);
                StartCoroutine(_lastDialogue);
            }

            return true;
        }

        IEnumerator StartDialogue(int triggerState)
        {
            Debug.Log("Starting Dialogue: " + Scripts[triggerState].DialogueName);

            var dialogue = Scripts[triggerState];

            // Player control is blocked only for cinematic dialogues, and released at the end or
            // on cancel.
            if (dialogue.UseCinematics)
            {
                Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByDialogue = true;
            }

            CinematicsCamera cinematicsCamera = null;
            if (dialogue.UseCinematics)
            {
                 cinematicsCamera = Singleton<GameManager>.Instance.ActiveCamera.gameObject.GetComponentInChildren<CinematicsCamera>();
                cinematicsCamera.TurnCinematicsOn(dialogue.CanBeSkipped);
            }

            // Object focus is applied once before the lines; character focus below is reapplied
            // per line.
            if (dialogue.CameraObjectFocus)                            
            {
                Singleton<GameManager>.Instance.FocusCamera(dialogue.CameraObjectTarget.gameObject, float.MaxValue, 8, dialogue.CameraObjectFocusOffset);
            }            

            // Cancellation becomes possible only once control, cinematics and focus are set up.
            _cancellable = true;

            for (int i = 0; i < dialogue.Lines.Count; i++)
            {
                var line = dialogue.Lines[i];

                DialogueDisplay display = null;
                // The last speaker entry matching the line wins; with no match, display stays
                // null.
                for (int j = 0; j < Speakers.Count; j++)
                {
                    if (Speakers[j].Speaker == line.Speaker)
                    {
                        display = Speakers[j].Display;
                    }
                }

                if (dialogue.CameraCharacterFocus)
                {
                    Vector3 tmpOffset = Vector3.zero;
                    if (i < dialogue.CameraCharacterFocusOffsets.Count)
                    {
                        tmpOffset = dialogue.CameraCharacterFocusOffsets[i];
                    }
                    Singleton<GameManager>.Instance.FocusCamera(display, float.MaxValue, 8, tmpOffset);                    
                }

                if (i == 0 || dialogue.Lines[i].Speaker != dialogue.Lines[i - 1].Speaker)
                {
                    SpeakersAudio.GetSpeakerAudioSource(line.Speaker).Play();
                    Debug.Log("Starting");
                }

                display.ShowLine(line.DialogueLineTextLocalized, line.DialogueLineTimeout, SpeakersAudio.GetSpeakerAudioSource(line.Speaker));

                // This wait paces the dialogue, while the display's word reveal runs in parallel.
                yield return new WaitForSeconds(line.DialogueLineTimeout);

                if (i == dialogue.Lines.Count - 1 || dialogue.Lines[i].Speaker != dialogue.Lines[i + 1].Speaker)
                {
                    SpeakersAudio.GetSpeakerAudioSource(line.Speaker).Stop();
                    Debug.Log("Stopping");
                }

                display.Close();
            }

            // Cleared before the cleanup, so a cancel event arriving now is ignored instead of
            // repeating it.
            _cancellable = false;

            if (dialogue.UnfocusCameraOnEnd)
            {                
                if (dialogue.CameraCharacterFocus || dialogue.CameraObjectFocus)
                {
                    Singleton<GameManager>.Instance.UnfocusCamera();
                }
            }

            if (dialogue.UseCinematics && cinematicsCamera != null)
            {
                cinematicsCamera.TurnCinematicsOff();
            }
            
            if (dialogue.UseCinematics)
            {
                Singleton<GameManager>.Instance.ActiveSellerio.BlockControlByDialogue = false;
            }

            // The post trigger fires immediately here, whereas the cancel path delays it by 0.5 s.
            if (dialogue.PostDialogueTrigger != null)
            {
                dialogue.PostDialogueTrigger.Trigger(dialogue.PostDialogueTriggerState, null);
            }

            Debug.Log("Ending Dialogue: " + Scripts[triggerState].DialogueName);
            yield return null;
        }

    }
}

/// <summary>
/// Maps each speaker to one of three audio sources. Every overseer-type speaker and Catcher share
/// OverseerAudio, and an unlisted speaker throws ArgumentOutOfRangeException.
/// </summary>
public class DialogueSpeakersAudio : MonoBehaviour
{
    public AudioSource OverseerAudio;
    public AudioSource SellerioAudio;
    public AudioSource ImprisonedSellerioAudio;

    public AudioSource GetSpeakerAudioSource(Assets.Scripts.Game.Dialogues.SpeakerName name)
    {
        switch (name)
        {
            case Assets.Scripts.Game.Dialogues.SpeakerName.Overseer:
                return OverseerAudio;
            case Assets.Scripts.Game.Dialogues.SpeakerName.Sellerio:
                return SellerioAudio;
            case Assets.Scripts.Game.Dialogues.SpeakerName.ImprisonedSellerio:
                return ImprisonedSellerioAudio;
            case Assets.Scripts.Game.Dialogues.SpeakerName.OverseerTerminal1:
                return OverseerAudio;
            case Assets.Scripts.Game.Dialogues.SpeakerName.OverseerTerminal2:
                return OverseerAudio;
            case Assets.Scripts.Game.Dialogues.SpeakerName.Catcher:
                return OverseerAudio;
            case Assets.Scripts.Game.Dialogues.SpeakerName.OverseerBoss:
                return OverseerAudio;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Stops all three sources; the director calls this when a dialogue is cancelled mid-line.
    /// </summary>
    public void StopAll()
    {
        OverseerAudio.Stop();
        SellerioAudio.Stop();
        ImprisonedSellerioAudio.Stop();
    }
}
