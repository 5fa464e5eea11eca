/*
 * Checks the upload input and reports every problem at once. Each failed check adds a detail
 * naming the field, and a single ValidationException carrying all of them is thrown at the end.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class ValidateInputDataV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, IValidateInputDataV1
    {
        /// <summary>
        /// Checks if Input Data Parameters are valid.
        /// </summary>
        public ValidateInputDataV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }
        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            var validationExceptionDetails = new List<ValidationExceptionDetail>();

            // IsNullOrWhiteSpace also rejects a value made only of spaces, such as "  ".
            if (string.IsNullOrWhiteSpace(inputData.ClientCode))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.ClientCode"));
            }

            // Only null is rejected here; an empty stream passes.
            if (inputData.SourceStream == null)
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.SourceStream"));
            }

            if (string.IsNullOrWhiteSpace(inputData.SourceFileName))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.SourceFileName"));
            }

            if (string.IsNullOrWhiteSpace(inputData.SourceContentType))
            {
                validationExceptionDetails.Add(new EmptyValueDetail("inputData.SourceContentType"));
            }
            else if (!Regex.Match(inputData.SourceContentType, "^[a-zA-Z|0-9.+-]*\\/[a-zA-Z|0-9.+-]*$").Success)
            {
                // This is reached only when the content type is not blank and fails the pattern,
                // which needs exactly one slash between allowed characters. For example,
                // application/pdf and image/svg+xml pass, while text/plain; charset=utf-8 fails on
                // its semicolon and space.
                validationExceptionDetails.Add(new InvalidValueDetail("inputData.SourceContentType", inputData.SourceContentType));
            }

            // With no details collected, the method returns without effect.
            if (validationExceptionDetails.Count() > 0)
            {
                throw new ValidationException(validationExceptionDetails);
            }
        }
    }
}
