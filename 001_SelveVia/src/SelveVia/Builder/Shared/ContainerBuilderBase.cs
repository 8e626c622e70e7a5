/*
 * Registers the app's shared services in the static Container in a fixed order. A subclass
 * supplies the encryption key and initial vector, plus three hooks: critical containers, metric
 * reporting and app-specific containers. CreateNoncriticalContainers runs metric reporting, then
 * the shared set, then caller-supplied objects, and finally the app-specific hook. Because the
 * app-specific hook runs last, it can override anything registered before it.
 */
using System;
using System.Collections.Generic;
using SelveVia.Content;
using SelveVia.Converters;
using SelveVia.Interfaces;
using SelveVia.IO;
using SelveVia.Managers;
using SelveVia.Shared;
using SelveVia.Views;
using SelveVia.Forms.Views;

namespace SelveVia.Builder.Shared
{
    public abstract class ContainerBuilderBase : IContainerBuilder
    {
        /// <summary>
        /// Fixed at construction; when set, SetSharedContainers skips the matching default
        /// registration, so that service has to come from elsewhere.
        /// </summary>
        private bool usingOwnEncypter;
        private bool usingOwnPathManager;

        public abstract byte[] EncrypterEncryptionKeyBytes {
            get;
        }

        public abstract  byte[] EncrypterInitialVectorBytes {
            get;
        }
        
        public abstract void CreateCriticalContainers();
        protected abstract void InitializeMetricReporting();
        protected abstract void SetApplicationSpecificContainers();
       
        protected ContainerBuilderBase(bool useOwnEncrypter, bool useOwnPathManager)
        {
            usingOwnEncypter = useOwnEncrypter;
            usingOwnPathManager = useOwnPathManager;
        }

        /// <summary>
        /// A null dictionary is treated the same as an empty one: metric reporting is initialized
        /// and nothing extra is registered.
        /// </summary>
        public void CreateNoncriticalContainers(Dictionary<Type, object> premadeObjects = null)
        {
            // The subclass's metric setup is skipped only when the caller supplies an
            // IMetricReporting, which is then registered in the loop below.
            if (premadeObjects == null || !premadeObjects.ContainsKey(typeof(IMetricReporting)))
            {
                InitializeMetricReporting();
            }

            SetSharedContainers();

            // Objects supplied by the caller are registered after the shared set, so they replace
            // a shared registration for the same type.
            if (premadeObjects != null)
            {
                foreach (var item in premadeObjects)
                {
                    Container.Set(item.Key, item.Value);
                }
            }
            // Runs after the premade objects, so by the same rule an app-specific registration for
            // a type replaces both the shared and the caller-supplied one.
            SetApplicationSpecificContainers();
        }

        /// <summary>
        /// Virtual, so a subclass that overrides it without calling the base gets none of these
        /// defaults, including the encrypter and path manager.
        /// </summary>
        protected virtual void SetSharedContainers()
        {
            // With an own encrypter the key and initial vector properties are never read here.
            if (!usingOwnEncypter)
            {
                AddEncrypter();
            }
            
            if (!usingOwnPathManager)
            {
                Container.Set<IPathManager>(new PathManager());
            }
            
            Container.Set<IXmlManager>(new XmlManager());
            Container.Set<IFileOperations>(new FileOperations());
            Container.Set<IDateAndTime>(new SelveViaDateAndTime());
            Container.Set<ContentManager>(new ContentManager());
            Container.Set<ReadonlyDisplayAdder>(new ReadonlyDisplayAdder());
            Container.Set<IDetailBuilder>(new DetailBuilder());
            Container.Set<DtoToModelConverter>(new DtoToModelConverter());
            Container.Set<ModelToDtoConverter>(new ModelToDtoConverter());
            Container.Set<IAppOptionsManager>(new AppOptionsManager());
            Container.Set<StringsManagerBase>(new StringsManagerBase());
            Container.Set<UiSuppressionManager>(new UiSuppressionManager());
            Container.Set<CameraBackgroundManager>(new CameraBackgroundManager());
        }

        private void AddEncrypter()
        {
            var encypter = new Encrypter();
            // Reads both abstract byte arrays at this point, so the subclass must have them ready
            // before CreateNoncriticalContainers is called.
            encypter.SetValues(EncrypterEncryptionKeyBytes, EncrypterInitialVectorBytes);
            Container.Set<IEncrypter>(encypter);
        }
    }
}
