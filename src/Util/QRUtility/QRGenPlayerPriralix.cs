using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Unity.VectorGraphics;
using System.Collections.Generic;


/// <summary>
/// Отвечает за генерацию QR для игрока по его нику
/// </summary>
namespace Util.QRUtility
{
    public class QRGenPlayerPriralix : MonoBehaviour
    {
        /// <summary>
        /// String for generate QR-code
        /// </summary>
        public string inputText = "https://share.example/qr/gameshare/telegram/";

        /// <summary>
        /// SVGImage for QR-code
        /// </summary>
        public SVGImage source;

        /// <summary>
        /// Color of QR blocks
        /// </summary>
        public Color color = Color.white;
        private string _playerName = "";

        /// <summary>
        /// PixelsPerUnit of QR-Code
        /// </summary>
        public int pixelsPerUnit = 100;

        /// <summary>
        /// is QR generated
        /// </summary>
        private bool _generated = false;

        /// <summary>
        /// Flip Y axis for the final canvas render
        /// </summary>
        public bool flipYAxis = false;

        /// <summary>
        /// Генерирует QR-code при активации GameObject(только при первой активации)
        /// </summary>
        async void OnEnable()
        {
            // Runs on every enable until a sprite is built, so a failed download is retried on the
            // next enable.
            if (!_generated)
            {
                await GenerateQr();
            }
        }

        /// <summary>
        /// Генерирует Qr-code
        /// </summary>
        private async Task GenerateQr()
        {
            // The name is refreshed only when Player.Instance exists. Otherwise the previously
            // stored name is appended.
            if (Player.Instance != null)
                _playerName = Client.Instance.myUsername;
            string svgContent = await LoadSvgFromUrlAsync(inputText + _playerName);
            Sprite sprite = ConvertSvgToSprite(svgContent);
            // Assigned even when null, which clears an old image. Only a non-null sprite marks
            // generation as done.
            source.sprite = sprite;
            if (sprite != null)
                _generated = true;
        }

        /// <summary>
        /// Loads SVG from URL
        /// </summary>
        private async Task<string> LoadSvgFromUrlAsync(string url)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            try
            {
                var operation = request.SendWebRequest();
                // Yields once per frame instead of blocking the main thread while the request
                // runs.
                while (!operation.isDone)
                {
                    await Task.Yield();
                }

                // Either failure returns null, which ConvertSvgToSprite turns into a null sprite.
                if (request.result == UnityWebRequest.Result.ConnectionError ||
                    request.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError("Error loading webpage: " + request.error);
                    return null;
                }

                string htmlContent = request.downloadHandler.text;
                string svgContent = ExtractSVGFromHtml(htmlContent);

                if (!string.IsNullOrEmpty(svgContent))
                {
                    Debug.Log("Extracted SVG content");
                }
                else
                {
                    Debug.LogError("SVG not found on the webpage.");
                }

                return svgContent;
            }
            finally
            {
                // Disposes the request on every path, including the early return on error.
                request?.Dispose();
            }
        }

        // Method to extract SVG from HTML using regular expression
        private string ExtractSVGFromHtml(string htmlContent)
        {
            // Singleline lets . span newlines. The lazy match stops at the first closing tag, so
            // only the first svg element, tags included, is returned.
            Match match = Regex.Match(htmlContent, @"<svg[^>]*>(.*?)<\/svg>", RegexOptions.Singleline);
            return match.Success ? match.Value : null;
        }

        // Method to convert SVG to sprite
        private Sprite ConvertSvgToSprite(string svgContent)
        {
            if (string.IsNullOrEmpty(svgContent))
            {
                Debug.LogError("SVG content is empty or null.");
                return null;
            }

            var geometry = GetGeometries(svgContent);

            // Pivot is centered and 128 is the gradient texture resolution.
            return VectorUtils.BuildSprite(geometry, pixelsPerUnit, VectorUtils.Alignment.Center, Vector2.zero, 128,
                flipYAxis);
        }


        /// <summary>
        /// Calculate geometry of SVG
        /// </summary>
        private List<VectorUtils.Geometry> GetGeometries(string svg)
        {
            using (StringReader stringReader = new StringReader(svg))
            {
                var svgScene = SVGParser.ImportSVG(stringReader);
                // Lower chord and tangent deviations give smoother curves at the cost of more
                // triangles.
                var geometries = VectorUtils.TessellateScene(svgScene.Scene, new VectorUtils.TessellationOptions
                    {
                        StepDistance = 10,
                        SamplingStepSize = 100,
                        MaxCordDeviation = 0.5f,
                        MaxTanAngleDeviation = 0.1f,
                    }
                    );
                // Every shape is recoloured with color, overriding the SVG's own fills, so the
                // code renders in one colour.
                foreach (var sceneGeometry in geometries)
                {
                    sceneGeometry.Color = color;
                }

                return geometries;
            }
        }
    }
}
