/*
 * Holds one mail record's five values in public fields, which the constructor copies in exactly as
 * given, with no checks or conversion.
 */
using UnityEngine;

public class PulledMail
{
    public string id;
    public string inviterId;
    public float betAmount;
    public string inviteDate;
    public bool havePulled;

    public PulledMail(string _Id ,string _inviterId , float _betAmount, string _InviteDate ,bool _HavePulled 
                        )
    {
        id = _Id;
        inviterId = _inviterId;
        betAmount = _betAmount;
        inviteDate = _InviteDate;
        havePulled = _HavePulled;
    }
}
