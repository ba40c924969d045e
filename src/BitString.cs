/*
 * Holds two public integers, len and val, with no behaviour of its own.
 */
using UnityEngine;

class BitString
{
    public int len;
    public int val;
}
