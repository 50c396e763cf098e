/*
 * Empty PropertyAttribute with no members, usable only as a marker on serialized fields.
 */
using UnityEngine;

namespace telnotia
{
    public class ReadOnly : PropertyAttribute
    {
    }
}
