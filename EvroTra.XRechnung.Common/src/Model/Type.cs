/*
 * Defines the Type enum; Default is zero, so uninitialized Type fields hold Default.
 */
using System;

namespace EvroTra.XRechnung.Common.Model
{
    public enum  Type
    {
        Default,

        USt, // mwst
        Adresses,
        XRechnung,
        XPosition,
        Charge
    }
}
