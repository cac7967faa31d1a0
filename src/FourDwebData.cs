/*
 * Holds a model's name, type, author, id and thumbnail, which ReadJsonARmat fills from the meta
 * file's metadata object.
 */
using UnityEngine;

public class FourDwebData
{

    public string modelName;
    public string modelType;
    public string author;
    public string modeluuId;
    public string thumbnail_url;
}
