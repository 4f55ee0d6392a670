/*
 * Lays out one row of heap, stack placeholder and identity, with the heap placeholder at the
 * heap's own position. Identity has no default value, so it must be assigned before Layout runs.
 */
using Netrunner.Protocol;
using UnityEngine;

namespace LayoutNodes
{
    public class HeapStackIdArea : LayoutNode
    {
        public CardGroup Identity;
        public Heap Heap = new Heap();
        public PlaceholderNode StackPlaceholderLocation = new PlaceholderNode();
        public PlaceholderNode HeapPlaceholderLocation = new PlaceholderNode();

        public void Layout(PlayerSide side)
        {
            Heap.Layout(side);
            Identity.Layout();
            StackPlaceholderLocation.Layout(1f, 1f);
            HeapPlaceholderLocation.Layout(1f, 1f);

            // The height is at least 1, the placeholders' size, even when the heap and identity
            // are smaller.
            float height = Mathf.Max(Heap.GetSize().y, Identity.GetSize().y, 1f);
            float x = 0f;

            Heap.LocalPosition = new Vector3(x, 0f, 0f);
            HeapPlaceholderLocation.LocalPosition = new Vector3(x, 0f, 0f);
            x += Heap.GetSize().x + DisplayState.DefaultZonePadding;

            StackPlaceholderLocation.LocalPosition = new Vector3(x, 0f, 0f);
            // The stack slot advances by its fixed width of 1 plus padding.
            x += 1f + DisplayState.DefaultZonePadding;

            Identity.LocalPosition = new Vector3(x, 0f, 0f);
            x += Identity.GetSize().x;

            mSize = new Vector3(x, height, 0f);
            Children.Add(Heap);
            Children.Add(HeapPlaceholderLocation);
            Children.Add(StackPlaceholderLocation);
            Children.Add(Identity);
        }
    }
}
