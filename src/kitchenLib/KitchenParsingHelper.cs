/*
 * Fills caller-supplied lists with the ids reachable from one or more recipes in a products table
 * keyed by id. Each product contributes its id to outProdIds. If it has a "recipes" child, the id
 * of that child's "item" goes to outTechIds, and the walk recurses depth-first into its "prod"
 * children. Results are appended, and ids reached along several paths are added each time.
 */
using System.Xml;
using System.Collections.Generic;

namespace kitchenLib
{
    using utils;
    public static class KitchenParsingHelper
    {
        /// <summary>
        /// Throws KeyNotFoundException from the indexer if recipeId is not in products.
        /// </summary>
        public static void createProductsIdsForRecipe(string recipeId, Dictionary<string, XmlNode> products, List<int> outProdIds, List<int> outTechIds)
        {
            var recipeIdDict = new Dictionary<string, XmlNode>()
            {
                { recipeId, products[recipeId] }
            };
            createProductsIdsVector(recipeIdDict, products, outProdIds, outTechIds);
        }
        /// <summary>
        /// Checks every id before any output is written, so a missing id throws with the lists
        /// untouched; repeated ids collapse into one dictionary key.
        /// </summary>
        public static void createProductsIdsForRecipes(List<XmlNode> recipes, Dictionary<string, XmlNode> products, List<int> outProdIds, List<int> outTechIds)
        {
            var recipesIds = new Dictionary<string, XmlNode>();
            for (int i = 0; i < recipes.Count; i++)
            {
                var recipe = recipes[i];
                var id = recipe.attrAsString("id");
                XmlNode foundNode = null;
                if (products.TryGetValue(id, out foundNode))
                {
                    recipesIds[id] = foundNode;
                }
                else
                {
                    throw new KeyNotFoundException("Recipe id " + id + " not found in products!");
                }
            }
            createProductsIdsVector(recipesIds, products, outProdIds, outTechIds);
        }
        /// <summary>
        /// Child "prod" nodes are resolved back to their entries in products. Example: product 7
        /// with item 3 and children 8 and 9 adds 7 and 3, then the ids for 8, then those for 9.
        /// </summary>
        private static void createProductsIdsVector(Dictionary<string, XmlNode> recipesIds, Dictionary<string, XmlNode> products, List<int> outProdIds, List<int> outTechIds)
        {
            foreach (var pair in recipesIds)
            {
                outProdIds.Add(pair.Value.attrAsInt("id", false));
                var prodRecipeNode = products[pair.Value.attrAsString("id")]["recipes"];
                if (prodRecipeNode != null)
                {
                    outTechIds.Add(prodRecipeNode["item"].attrAsInt("id", false));
                    var prodChildren = prodRecipeNode.getChildrenOfType("prod").asDictionary("id");
                    if (prodChildren.Count > 0)
                    {
                        createProductsIdsVector(prodChildren, products, outProdIds, outTechIds);
                    }
                }
            }
        }
    }
}
