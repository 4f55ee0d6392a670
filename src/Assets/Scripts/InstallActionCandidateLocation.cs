/*
 * Plain data holders: an install target with its preview object, action and face-up choice, and a
 * card-to-server id pair.
 */
using Netrunner;
using Netrunner.Protocol;
using Netrunner.Cards;
using Netrunner.Client;
using UnityEngine;

public class InstallActionCandidateLocation
{
    public GameObject CandidatePreview;
    public AvailableActionModel Action;
    public bool FaceUpChoice;
    public Vector3 BaseScale;
}

public class ClientSideCardPreview
{
    public int CardId;
    public int ServerId;
}
