/*
 * Builds the MobileUser list from GlobalVars.GlobalListEmployee, copying identity, contact
 * details, password and permission flags, and attaching each user's picture as a Base64 JPEG
 * string. GetList calls ImageToBase64 for every employee on each call, so every picture is
 * decoded, resized and re-encoded each time the list is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    public class MobileUserSynchronizer : InMemoryOperationProvider
    {
        /// <summary>
        /// Encodes the image as JPEG into a memory stream and returns the bytes. The stream is
        /// disposed afterwards.
        /// </summary>
        private byte[] ImageToByteArray(System.Drawing.Image imageIn)
        {
            using (var ms = new MemoryStream())
            {
                imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Returns the user picture as Base64 JPEG text, or a bundled default avatar when ThumbId
        /// is Guid.Empty. Any failure while loading, resizing or encoding yields an empty string,
        /// so one bad picture does not stop the whole user list from being built.
        /// </summary>
        private string ImageToBase64(UserBE user)
        {
            System.Drawing.Image image;
            string base64;
            try
            {
                if (!Equals(user.ThumbId, Guid.Empty))
                {
                    // The stacked using blocks dispose the stream, the source bitmap and the
                    // result of ResizeImage(300, 300, 0, 0) once the Base64 text is made.
                    using (var stream = PictureResourceManager.GetImageStream(user.PictureId))
                    using (Bitmap source = new Bitmap(stream))
                    using (image = source.ResizeImage(300, 300, 0, 0))
                    {
                        base64 = Convert.ToBase64String(ImageToByteArray(image));
                    }
                }
                else
                {
                    using (var stream = Resources.ResourceManager.GetStream("Images.login.avatarPre.jpg", "RalnoRa.Resources"))
                    using (Bitmap source = new Bitmap(stream))
                    {
                        base64 = Convert.ToBase64String(ImageToByteArray(source));
                    }
                }
            }
            catch (Exception)
            {
                base64 = string.Empty;
            }
            return base64;
        }

        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        public IEnumerable GetList()
        {
            // A null employee list yields an empty list rather than an exception.
            if (GlobalVars.GlobalListEmployee != null)
            {
                return new List<MobileUser>(GlobalVars.GlobalListEmployee.Select(c =>
                new MobileUser()
                {
                    Id = c.Id,
                    Name = c.Name,
                    Password = c.Password,
                    Phone = c.Phone,
                    MobilePhone = c.MobilePhone,
                    IsSupervisor = c.Supervisor,
                    CanCloseAccount = c.CloseAccount,
                    CanMakeDiscounts = c.Discount,
                    CanTransfer = c.Transfers,
                    CanMakePartialPayments = c.PartialPayments,
                    Image = ImageToBase64(c)
                }))
                .ToList();
            }
            else
            {
                return new List<MobileUser>();
            }
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }

        public void Save(object entity)
        {
            throw new NotImplementedException();
        }

        public void Update(object entity)
        {
            throw new NotImplementedException();
        }
    }
}
