/*
 * Builds critical and noncritical containers, where the noncritical ones can be seeded with
 * premade objects keyed by Type, and exposes byte arrays for an encrypter's key and initial
 * vector.
 */
using SelveVia.Popups;
using Xamarin.Forms;
using System.Collections.Generic;
using System;

namespace SelveVia.Interfaces
{
    public interface IContainerBuilder
    {
        byte[] EncrypterEncryptionKeyBytes { get; }
        byte[] EncrypterInitialVectorBytes { get; }
        void CreateCriticalContainers();
        void CreateNoncriticalContainers(Dictionary<Type, object> premadeObjects = null);
    }
}
