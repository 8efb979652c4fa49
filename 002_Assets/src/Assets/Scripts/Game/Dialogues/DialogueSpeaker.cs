/*
 * Pairs a speaker name with its dialogue display; the Serializable attribute lets Unity store and
 * edit both public fields in serialized data.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Dialogues
{
    public enum SpeakerName
    {
        Overseer,
        Sellerio,
        ImprisonedSellerio,
        OverseerTerminal1,
        OverseerTerminal2,
        Catcher,
        OverseerBoss
    }

    [Serializable]
    public struct DialogueSpeaker
    {
        public SpeakerName Speaker;
        public DialogueDisplay Display;
    }
}
