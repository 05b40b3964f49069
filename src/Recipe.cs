using System.Collections.Generic;

/// <summary>
/// What smelting an item consumes: one entry per unit of an ingredient.
/// </summary>
public class Recipe
{
    public LinkedList<Item> ingredients;

    public Recipe(LinkedList<Item> ingredients)
    {
        this.ingredients = ingredients;
    }
}
