/*
 * Pins the items whose template implements IStickyInScroller to the viewport edge while the list
 * scrolls. It does this through a CenterDifference offset and draws those items above the others
 * in sibling order. The base ForceUpdate never stops its scan early for this type, so every sticky
 * placeholder is checked each pass.
 */
using Framework.Extensions;
using UnityEngine;

namespace Framework.Mvvm
{
    public class StickyPoolingListBinder : PoolingListBinder
    {
        protected class StickyPlaceholder : Placeholder
        {
            internal bool IsSticky;

            internal override void SetTemplate(ViewModelBase vm)
            {
                // Stickiness comes from the template's type and is set again each time the
                // template changes.
                IsSticky = vm is IStickyInScroller;
                base.SetTemplate(vm);
            }
        }

        #region Protected Methods

        protected override Placeholder CreatePlaceholder()
        {
            return new StickyPlaceholder();
        }

        protected override ViewModelBase CreateVM(Placeholder placeholder)
        {
            var vm = base.CreateVM(placeholder);
            // The cast holds because CreatePlaceholder always returns a StickyPlaceholder here.
            // Sticky instances go last, so they render on top.
            if (((StickyPlaceholder)placeholder).IsSticky)
                vm.transform.SetAsLastSibling();
            else
                vm.transform.SetAsFirstSibling();
            return vm;
        }

        protected override void CalculateCenterDifference(Placeholder placeholder, RectTransform content, RectTransform viewport)
        {
            if (((StickyPlaceholder)placeholder).IsSticky)
            {
                // The offset is the clamped position minus the unclamped one, and it is zero while
                // the item is inside the range. Example: with Rect.y -300, height 50, GetY 400 and
                // viewport height 600, the sum 100 clamps to -50, giving an offset of -150.
                placeholder.CenterDifference =
                    new Vector2(0, Mathf.Clamp(placeholder.Rect.y + content.GetY(), -viewport.rect.height, -placeholder.Rect.height) -
                                   content.GetY() - placeholder.Rect.y);
            }
            else
            {
                placeholder.CenterDifference = Vector2.zero;
            }
        }   

        #endregion
    }
}
