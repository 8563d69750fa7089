using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// Base of the panel handlers: reads its screen's data bus and lights the panel's images. An image
    /// or text counts as lit when its colour alpha is exactly 1.
    /// </summary>
    public abstract class TruckPanelHandler : MonoBehaviour
    {
        protected DataBus databus;

        /// <summary>
        /// Per key, the images that show its values: image i is lit for value i.
        /// </summary>
        protected Dictionary<DataBusKey, List<Image>> sprites;

        /// <summary>
        /// Executed before Update Loop is Initialized on DataBusObject
        /// </summary>
        /// <param name="screen">Screen parent of this component</param>
        /// <param name="descriptor">Descriptor of component</param>
        public virtual void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            databus = screen.DataBus;
            InitDict();
            if (isActiveAndEnabled)
            {
                SubscribeToBus();
            }
            SetInitialValues();
        }

        protected virtual void InitDict()
        {
            sprites = new Dictionary<DataBusKey, List<Image>>();
        }

        protected virtual void SubscribeToBus()
        {
            foreach (DataBusKey key in sprites.Keys)
            {
                databus.SubscribeOnChangeValue(key, ApplyOnPanel);
            }
        }

        protected virtual void UnsubscribeToBus()
        {
            foreach (DataBusKey key in sprites.Keys)
            {
                databus.UnsubscribeOnChangeValue(key, ApplyOnPanel);
            }
        }

        /// <summary>
        /// Shows the values already on the bus.
        /// </summary>
        protected virtual void SetInitialValues()
        {
            foreach (DataBusKey key in sprites.Keys)
            {
                if (databus.TryRead(key, out DataBusObject obj))
                {
                    ApplyOnPanel(obj);
                }
            }
        }

        protected virtual void ApplyOnPanel(DataBusObject dataBusObject)
        {
            List<Image> images = sprites[dataBusObject.Id];
            int index = Convert.ToInt32(dataBusObject.Value);
            for (int i = 0; i < images.Count; i++)
            {
                SetActive(images[i], i == index);
            }
        }

        protected T GetValue<T>(DataBusKey id, T defaultValue)
        {
            return databus.TryRead(id, out DataBusObject obj) ? (T)obj.Value : defaultValue;
        }

        protected void SetActive(Graphic graphic, bool state)
        {
            Color color = graphic.color;
            color.a = state ? 1f : 0f;
            graphic.color = color;
        }

        /// <summary>
        /// A handler reads the bus only while it is enabled.
        /// </summary>
        private void OnEnable()
        {
            if (databus != null)
            {
                SubscribeToBus();
            }
        }

        private void OnDisable()
        {
            if (databus != null)
            {
                UnsubscribeToBus();
            }
        }
    }
}
