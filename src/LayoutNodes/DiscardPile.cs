/*
 * Lays out the Runner's card areas. Heap fans discarded groups sideways at a fixed card height,
 * without face-down sorting. Rig sorts installed groups into program, hardware and resource rows.
 * PlayArea stacks played cards and nested encounters upward. Each Layout runs the child CardGroup
 * layouts before reading their sizes, then sets mSize and appends the groups to Children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using Netrunner.Protocol;
using UnityEngine;
namespace LayoutNodes
{
    public class Heap : LayoutNode
    {
        public List<CardGroup> DiscardPile = new List<CardGroup>();
        public void Layout(PlayerSide side)
        {
            float width = 1f;
            if (DiscardPile.Count > 0)
            {
                float z = 0f;
                // Groups are placed right to left, from (count - 1) splay steps down to 0, each
                // stepping 0.003 back in z.
                float x = DisplayState.DiscardSplay * DiscardPile.Count;
                foreach (CardGroup group in DiscardPile)
                {
                    x -= DisplayState.DiscardSplay;
                    group.Layout();
                    group.LocalPosition = new Vector3(x, 0, z);
                    z -= 0.003f;
                }

                width = DisplayState.DiscardSplay * (DiscardPile.Count - 1) + 1;
            }


            // Height is the fixed DisplayState.CardHeight, not the height of the tallest group.
            mSize = new Vector2(width, DisplayState.CardHeight);
            Children.AddRange(DiscardPile);
        }
    }

    public class Rig : LayoutNode
    {
        public List<CardGroup> Cards = new List<CardGroup>();
        public PlaceholderNode MuIndicator = new PlaceholderNode();

        public void Layout(PlayerSide side)
        {
            // Groups whose type is none of these three are laid out and added to Children, but get
            // no row position here.
            List<CardGroup> programs = Cards.Where(cg => cg.Card.Info.Type == CardType.Program).ToList();
            List<CardGroup> hardware = Cards.Where(cg => cg.Card.Info.Type == CardType.Hardware).ToList();
            List<CardGroup> resources = Cards.Where(cg => cg.Card.Info.Type == CardType.Resource).ToList();

            foreach (CardGroup group in Cards)
            {
                group.Layout();
            }

            // An empty program row counts as height 1 and the other empty rows as 0. Every row is
            // later raised to at least StandardHeight.
            float heightProgram = (programs.Select(cg => cg.GetSize().y)).DefaultIfEmpty(1f).Max();
            float heightHardware = (hardware.Select(cg => cg.GetSize().y)).DefaultIfEmpty().Max();
            float heightResource = (resources.Select(cg => cg.GetSize().y)).DefaultIfEmpty().Max();
            float resourceY = 0;
            float hardwareY = 0;
            float programY = 0;

            // The Runner side stacks resources at y 0, then hardware, then programs. The other
            // side reverses this, with programs at y 0. Each row starts after the previous row's
            // padded height plus RigPadding.
            if (side == PlayerSide.Runner)
            {
                resourceY = 0;
                hardwareY = Mathf.Max(DisplayState.StandardHeight, heightResource) + DisplayState.RigPadding;
                programY = hardwareY + Mathf.Max(DisplayState.StandardHeight, heightHardware) + DisplayState.RigPadding;
            }
            else
            {
                programY = 0;
                hardwareY = Mathf.Max(DisplayState.StandardHeight, heightProgram) + DisplayState.RigPadding;
                resourceY = hardwareY + Mathf.Max(DisplayState.StandardHeight, heightHardware) + DisplayState.RigPadding;
            }

            float maxWidth = 0f;
            float x = 0f;
            // Each row starts at x 0 and advances by group width plus RigPadding, so a row's final
            // x, and maxWidth, include one trailing padding.
            foreach (CardGroup group in hardware)
            {
                group.Layout();
                group.LocalPosition = new Vector3(x, hardwareY, 0f);
                x += group.GetSize().x + DisplayState.RigPadding;
            }
            maxWidth = Mathf.Max(x, maxWidth);

            x = 0f;
            foreach (CardGroup group in resources)
            {
                group.Layout();
                group.LocalPosition = new Vector3(x, resourceY, 0f);
                x += group.GetSize().x + DisplayState.RigPadding;
            }
            maxWidth = Mathf.Max(x, maxWidth);

            x = 0f;
            foreach (CardGroup group in programs)
            {
                group.Layout();
                group.LocalPosition = new Vector3(x, programY, 0f);
                x += group.GetSize().x + DisplayState.RigPadding;
            }
            maxWidth = Mathf.Max(x, maxWidth);

            // The 0.9 by 0.3 indicator sits just after the last program, with its top 0.1 below
            // the top of the program row's tallest group.
            MuIndicator.Layout(0.9f, 0.3f);
            MuIndicator.LocalPosition = new Vector3(x, programY + heightProgram - 0.3f - 0.1f, 0f);

            // Total height is the three padded row heights plus the two RigPadding gaps between
            // rows.
            float height = Mathf.Max(DisplayState.StandardHeight, heightProgram) + Mathf.Max(DisplayState.StandardHeight, heightHardware) + Mathf.Max(DisplayState.StandardHeight, heightResource) + (DisplayState.RigPadding * 2);

            mSize = new Vector3(maxWidth, height, 0f);
            Children.AddRange(Cards);
            Children.Add(MuIndicator);
        }
    }

    public class PlayArea : LayoutNode
    {
        public List<CardGroup> PlayedCards = new List<CardGroup>();
        public List<CardGroup> NestedEncounters = new List<CardGroup>();

        public void Layout()
        {
            float y = 0f;
            // Played cards are stacked first from y 0 upward, followed by nested encounters. The
            // area's width is fixed at 1.
            IEnumerable<CardGroup> allCards = PlayedCards.Concat(NestedEncounters);
            foreach (CardGroup group in allCards)
            {
                group.Layout();
                group.LocalPosition = new Vector3(0f, y, 0f);
                y += group.GetSize().y;
            }


            mSize = new Vector3(1f, y, 0f);
            Children.AddRange(PlayedCards);
            Children.AddRange(NestedEncounters);
        }
    }
}
