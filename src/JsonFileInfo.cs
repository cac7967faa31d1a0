/*
 * Plain holder of a file entry's directory, name, time, type and data strings.
 */
using UnityEngine;

public class JsonFileInfo  {

    public bool canUpdate = true;

    public string dirName { get; set; }
    public string name { get; set; }
    public string time { get; set; }
    public string type { get; set; }
    public string data { get; set; }
}
