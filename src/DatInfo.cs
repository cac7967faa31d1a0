/*
 * Holds an integer type code and a name, both set by the constructor.
 */
using UnityEngine;

public class DatInfo  {
    public int type;
    public string datName;

    public DatInfo(int type, string datname)
    {
        this.type = type;
        this.datName = datname;
    }
}
