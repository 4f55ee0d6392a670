/*
 * Inherits all of its rules from Snare and declares nothing of its own.
 */
using System;
using UnityEngine;
using Netrunner.Engine;
using Netrunner.Cards;
using Netrunner.Cards.Core;
using UnityEngine.Networking;
using Netrunner.Protocol;

namespace Netrunner.Cards.Asa_Group
{
    public class Byte : Snare
    {
    }
}
