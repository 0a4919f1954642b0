using UnityEngine;

//interrupteur (tag Switch) : le héros l'actionne s'il est alimenté et s'il a la clé demandée (key, vide si aucune)
public class Switch : Mechanics
{
    public string key = string.Empty;

    //toujours proposé au héros : sans courant ou sans clé, un dialogue le lui dit
    public override bool IsActionnable()
    {
        return true;
    }
}
