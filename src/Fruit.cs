/*
 * A food type with no members of its own. FruitSpawn creates and grows these.
 */
using UnityEngine;
using Assets.Code.Things;

public class Fruit : Food
{

}
